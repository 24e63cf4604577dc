/*
 * Checks how ClientClub.GetCurrentUser finds the logged-in user from a LanGame agent, from
 * SmartShell's registry value and from an iCafe log, and that the ClubPC example prints the user
 * passed with -user. The LanGame test runs an agent stub on port 2556 outside this process through
 * StartAgent and ends it with StopAgent. The SmartShell test writes to the 64-bit HKLM view and to
 * the ini, and undoes both in finally.
 */
using BraviBex;
using INIFile.Files;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class ClubUserTests
    {
        /// <summary>
        /// Three directories above the test binaries; ClubSystems also builds its stub paths from
        /// this.
        /// </summary>
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
        static readonly string AgentFolder = Path.Combine(Root, "stubs", "langame-agent");

        [Fact]
        public async Task LanGameUserComesFromTheAgentOnlyWhenLanGameServiceRuns()
        {
            // Through start.sh the agent runs as LanGameService. The plain call yields the user
            // name, and the call with true yields the colon-separated pair.
            StartAgent("bash " + Path.Combine(AgentFolder, "start.sh"));
            try
            {
                Assert.Equal("club7-1234", await new ClientClub().GetCurrentUser());
                Assert.Equal("1234:555", await new ClientClub().GetCurrentUser(true));
            }
            finally { StopAgent(); }

            // the agent under another process name is not asked, once the stopped LanGameService is gone
            for (int i = 0; i < 300 && Process.GetProcessesByName("LanGameService").Length > 0; i++) Thread.Sleep(100);
            // The second run starts agent.py directly, so no LanGameService process exists, and
            // the user must be "" even though port 2556 answers.
            string state = "/tmp/langame-agent/";
            StartAgent("python3 " + Path.Combine(AgentFolder, "agent.py") + " " + Path.Combine(AgentFolder, "showconfig.json") + " " + state + "agent.crt " + state + "agent.key");
            try { Assert.Equal("", await new ClientClub().GetCurrentUser()); }
            finally { StopAgent(); }
        }

        [Fact]
        public void GizmoUserIsTheUserArgument()
        {
            string folder = Path.Combine(Root, "examples", "ClubPC", "bin", "Debug");
            // Stdout is redirected so that the first printed line can be read.
            var start = new ProcessStartInfo("mono", "ClubPC.exe 1 Game -user vasya") { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardOutput = true };
            using (Process pc = Process.Start(start))
            {
                string first = pc.StandardOutput.ReadLine();
                // The process is killed before the assertion, so it does not outlive a failing
                // check.
                pc.Kill();
                Assert.Equal("Пользователь: vasya", first);
            }
        }

        [Fact]
        public async Task SmartShellThenICafeUsers()
        {
            var ini = new RentalGamesIni("");
            string icafe = TestFolder.Create();
            // Two member_account entries name the same pc, and "latest" is expected, so the last
            // entry in the log wins and the game line is passed over.
            File.WriteAllLines(Path.Combine(icafe, "GameSave.log"), new[] {
                "[10:00] \"member_account=first\" \"pc=5\"",
                "[10:05] \"game=cs\"",
                "[11:00] \"member_account=latest\" \"pc=5\"" });
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                try
                {
                    // Before the iCafe path is set and before any SmartShell key exists, no source
                    // gives a user.
                    Assert.Equal("", await new ClientClub().GetCurrentUser());
                    ini.PathIcafe = icafe;
                    Assert.Equal("latest", await new ClientClub().GetCurrentUser());
                    using (RegistryKey data = hklm.CreateSubKey(@"SOFTWARE\SmartShell\Data"))
                        data.SetValue("current_user", "smart-user");
                    // With the iCafe log still configured, the SmartShell value takes priority.
                    Assert.Equal("smart-user", await new ClientClub().GetCurrentUser());
                }
                finally
                {
                    // Passing false means a missing key does not throw. The path is reset so that
                    // later runs start with no iCafe source.
                    hklm.DeleteSubKeyTree(@"SOFTWARE\SmartShell", false);
                    ini.IniWriteValue("tournament", "path_icafe", "");
                }
            }
        }

        /// <summary>
        /// Started apart from this process, as the club's agent runs: Mono names its own children after the file it started
        /// </summary>
        static void StartAgent(string command)
        {
            // bash -c with a trailing & puts the command in the background, so WaitForExit waits
            // only for bash; WaitForPort then waits for the agent to listen.
            Process.Start(new ProcessStartInfo("bash", "-c \"" + command + " >/dev/null 2>&1 &\"") { UseShellExecute = false }).WaitForExit();
            TestFolder.WaitForPort(2556, true);
        }

        static void StopAgent()
        {
            // pkill -f matches the agent.py path anywhere in a process's full command line; the
            // wait then lasts until port 2556 closes.
            Process.Start(new ProcessStartInfo("pkill", "-f " + Path.Combine(AgentFolder, "agent.py")) { UseShellExecute = false }).WaitForExit();
            TestFolder.WaitForPort(2556, false);
        }
    }
}
