/*
 * Runs the tray form as a live program and checks what its handlers leave in a key=value state
 * file and in per-user profile folders. TrayProgram builds the form on a background STA thread;
 * through IClassFixture every test in TrayTests shares that one instance. Call and Control reach
 * the form's private handlers and fields by reflection, and Call runs the handler on the UI
 * thread. Windows reads and rewrites the state file named by WINDOWS_STATE. Tests change the
 * current user in the registry and then poll with WaitFor until the form's effect shows up,
 * because the form reacts on its own schedule.
 */
using Microsoft.Win32;
using SolveNex;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MyLog;
using Xunit;

namespace Tests
{
    /// <summary>
    /// SolveNex's tray form on its own UI thread, as Program.Main runs it, over the stand-in Windows
    /// (stubs/windows: libUser32.so beside the tests, its programs on PATH, its state in WINDOWS_STATE)
    /// </summary>
    public class TrayProgram : IDisposable
    {
        /// <summary>
        /// Assigned on the UI thread before ready is set, so it is readable once the constructor
        /// returns.
        /// </summary>
        public FormForTray Form;
        readonly Thread ui;
        /// <summary>
        /// A fresh temporary folder per fixture, handed to the form as profiles_path before its
        /// message loop starts.
        /// </summary>
        public readonly string Profiles = TestFolder.Create();

        public TrayProgram()
        {
            // Deletes the state file so values from an earlier run cannot leak in; the Set call
            // below then creates a file holding only the nvidia_panel line.
            File.Delete(Windows.State);
            Windows.Set("nvidia_panel", Path.Combine(ClubUserTests.Root, "stubs", "windows", "nvidia-panel"));
            var ready = new ManualResetEventSlim();
            ui = new Thread(() =>
            {
                Form = new FormForTray();
                Form.profiles_path = Profiles;
                ready.Set();
                Application.Run(Form);
            }) { IsBackground = true };
            // WinForms needs a single-threaded apartment on the thread that creates and runs the
            // form.
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            ready.Wait();
        }

        public object Call(string handler, params object[] args)
        {
            // Finds only non-public instance methods, matched by name, so the handler name must be
            // unique among them.
            MethodInfo method = typeof(FormForTray).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance);
            // Invoke blocks until the handler has run on the UI thread and returns its result,
            // which is null for void handlers.
            return Form.Invoke(new Func<object>(() => method.Invoke(Form, args)));
        }

        /// <summary>
        /// Reads a private field by name; the cast throws if the field is not of type T.
        /// </summary>
        public T Control<T>(string name) => (T)typeof(FormForTray).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);

        public void Dispose()
        {
            // the form closes on the program's exit and Application.Run returns
            Call("ExitProgramm");
            bool ended = ui.Join(10000);
            // Runs before the assert, so the registry key is removed even when the UI thread did
            // not end within 10 s.
            SetUser(null);
            Assert.True(ended);
        }

        public static void SetUser(string user)
        {
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            {
                // With false, DeleteSubKeyTree does not throw when the key is already missing.
                if (user == null) hklm.DeleteSubKeyTree(@"SOFTWARE\SmartShell", false);
                else using (RegistryKey data = hklm.CreateSubKey(@"SOFTWARE\SmartShell\Data")) data.SetValue("current_user", user);
            }
        }
    }

    static class Windows
    {
        public static string State => Environment.GetEnvironmentVariable("WINDOWS_STATE");

        /// <summary>
        /// The last matching line wins, so a state of "width=800" then "width=1024" gives "1024"; a
        /// missing key or file gives null.
        /// </summary>
        public static string Get(string key) =>
            File.Exists(State) ? File.ReadAllLines(State).Where(l => l.StartsWith(key + "=")).Select(l => l.Substring(key.Length + 1)).LastOrDefault() : null;

        public static void Set(string key, string value)
        {
            // Drops every earlier line for the key, so after the Add it appears exactly once, at
            // the end.
            var lines = File.Exists(State) ? File.ReadAllLines(State).Where(l => !l.StartsWith(key + "=")).ToList() : new System.Collections.Generic.List<string>();
            lines.Add(key + "=" + value);
            // renamed over the state, as libUser32.so and the programs write it
            File.WriteAllLines(State + ".test", lines);
            // File.Replace needs an existing destination, which is why the first write uses
            // File.Move.
            if (File.Exists(State)) File.Replace(State + ".test", State, null);
            else File.Move(State + ".test", State);
        }
    }

    public class TrayTests : IClassFixture<TrayProgram>
    {
        readonly TrayProgram tray;

        public TrayTests(TrayProgram tray) { this.tray = tray; }

        static void WaitFor(Func<bool> condition)
        {
            // Polls every 200 ms for up to 60 s, then checks once more so that a timeout fails the
            // test.
            var watch = Stopwatch.StartNew();
            while (!condition() && watch.ElapsedMilliseconds < 60000) Thread.Sleep(200);
            Assert.True(condition());
        }

        /// <summary>
        /// The form has loaded the new user's profile into the state before the test writes to it
        /// </summary>
        static void SwitchUser(string user)
        {
            string log = AddLog.GetLogPath();
            // Remembers how long the log is before the switch, so an older success line for the
            // same user cannot satisfy the wait.
            int from = File.Exists(log) ? File.ReadAllText(log).Length : 0;
            TrayProgram.SetUser(user);
            WaitFor(() => File.ReadAllText(log).Substring(from).Contains("LoadImportProfiles-ok " + user));
        }

        [Fact]
        public void ClubUserGetsSavedScreenMouseAndNvidiaSettings()
        {
            // a user with no folder of his own gets the PC's (IP) profile
            string pc = Path.Combine(tray.Profiles, FormForTray.ip);
            Directory.CreateDirectory(pc);
            File.WriteAllText(Path.Combine(pc, "Generic Monitor.json"), "{\"x\":1280,\"y\":720,\"color\":16,\"refrech\":50,\"dpi\":100}");
            File.WriteAllText(Path.Combine(pc, "speed.json"), "{\"speed\":4}");
            // This user has no folder of its own, so the width and speed must come from the IP
            // folder written above.
            TrayProgram.SetUser("guest-7");
            WaitFor(() => Windows.Get("width") == "1280" && Windows.Get("mouse_speed") == "4");
            Assert.Equal("50", Windows.Get("refresh"));

            string own = Path.Combine(tray.Profiles, "vasya");
            Directory.CreateDirectory(own);
            File.WriteAllText(Path.Combine(own, "Generic Monitor.json"), "{\"x\":1600,\"y\":900,\"color\":32,\"refrech\":75,\"dpi\":125}");
            File.WriteAllText(Path.Combine(own, "speed.json"), "{\"speed\":7}");
            File.WriteAllText(Path.Combine(own, "profile.nip"), "Profile \"Base Profile\"\n    0x10000001 = 0x00000005\nEndProfile\n");
            TrayProgram.SetUser("vasya");
            WaitFor(() => Windows.Get("dpi") == "120" && Windows.Get("mouse_speed") == "7");
            Assert.Equal("1600", Windows.Get("width"));
            // The setting line from profile.nip must reach nvidia_drs.txt beside the nspector
            // assembly.
            Assert.Contains("0x10000001 = 0x00000005", File.ReadAllText(Path.Combine(Path.GetDirectoryName(typeof(nspector.Common.DrsServiceLocator).Assembly.Location), "nvidia_drs.txt")));
            WaitFor(() => File.ReadAllText(AddLog.GetLogPath()).Contains("LoadImportProfiles-ok vasya"));
        }

        [Fact]
        public void ClosedNvidiaPanelSavesTheUsersSettings()
        {
            SwitchUser("petya");
            Windows.Set("windows", "Панель управления NVIDIA");
            // Keeps the panel listed as open for a while before the settings change and it closes.
            Thread.Sleep(4000);
            Windows.Set("mouse_speed", "12");
            Windows.Set("width", "1024");
            // An empty window list means the panel has closed, which should make the form save the
            // user's settings.
            Windows.Set("windows", "");
            string folder = Path.Combine(tray.Profiles, "petya");
            WaitFor(() => File.Exists(Path.Combine(folder, "speed.json")) && File.Exists(Path.Combine(folder, "Generic Monitor.json")));
            Assert.Equal("{\"speed\":12}", File.ReadAllText(Path.Combine(folder, "speed.json")));
            Assert.Contains("\"x\":1024", File.ReadAllText(Path.Combine(folder, "Generic Monitor.json")));
            // Saving also writes the driver profile and allprofile.txt into the user's folder.
            Assert.Contains("Profile \"Base Profile\"", File.ReadAllText(Path.Combine(folder, "profile.nip")));
            Assert.True(File.Exists(Path.Combine(folder, "allprofile.txt")));
        }

        [Fact]
        public void MouseMenuShowsSliderThatSetsAndSavesTheSpeed()
        {
            SwitchUser("mouse-user");
            Windows.Set("mouse_speed", "9");
            tray.Call("настройкиМышкиToolStripMenuItem_Click", null, EventArgs.Empty);
            TrackBar slider = tray.Control<TrackBar>("trackBar1");
            // Control properties are read on the UI thread; the slider must pick up the speed of 9
            // from the state.
            WaitFor(() => (int)tray.Form.Invoke(new Func<int>(() => slider.Value)) == 9);

            tray.Form.Invoke(new Action(() => slider.Value = 15));
            // Setting Value in code does not raise Scroll, so the handler is called directly.
            tray.Call("trackBar1_Scroll", null, EventArgs.Empty);
            WaitFor(() => Windows.Get("mouse_speed") == "15");
            var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            tray.Call("FormForTray_FormClosing", null, closing);
            // A user close is cancelled, which keeps the program running.
            Assert.True(closing.Cancel);
            // log-off or shutdown closes it
            closing = new FormClosingEventArgs(CloseReason.WindowsShutDown, false);
            tray.Call("FormForTray_FormClosing", null, closing);
            Assert.False(closing.Cancel);
            string speed = Path.Combine(tray.Profiles, "mouse-user", "speed.json");
            // The shutdown close must leave the user's last speed of 15 saved to their folder.
            WaitFor(() => File.Exists(speed) && File.ReadAllText(speed) == "{\"speed\":15}");
        }

        [Fact]
        public void NvidiaMenuOpensThePackagedPanel()
        {
            // Clears the window list first, so the wait can only be satisfied by the window the
            // menu opens.
            Windows.Set("windows", "");
            tray.Call("настройкиNVIDIAToolStripMenuItem_Click", null, EventArgs.Empty);
            WaitFor(() => Windows.Get("windows") == "Панель управления NVIDIA");
            // Clears it again so that later tests sharing the fixture do not see the panel as
            // open.
            Windows.Set("windows", "");
        }
    }
}
