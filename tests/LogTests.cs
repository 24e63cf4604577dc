/*
 * Checks that AddLog writes lines to a per-day file and raises the static actionLog hook, and that
 * DeleteLogs removes older log files while keeping today's.
 */
using MyLog;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        [Fact]
        public async Task InsertAndInsertAsyncAppendLineToTodaysLogAndRaiseActionLog()
        {
            string raised = null;
            // actionLog is static, so finally puts it back to null and no other test runs this
            // handler.
            AddLog.actionLog = mes => { raised = mes; return Task.CompletedTask; };
            try
            {
                // A unique marker lets the lines be found in the day's file that other runs also
                // append to.
                string marker = Guid.NewGuid().ToString("N");
                AddLog.Insert("first " + marker, "Member");
                await AddLog.InsertAsync("second " + marker);

                string path = AddLog.GetLogPath();
                // Month and day are written without zero padding; for example, the 3rd of May
                // gives log-5-3.log.
                Assert.Equal("log-" + DateTime.Now.Month + "-" + DateTime.Now.Day + ".log", Path.GetFileName(path));
                string text = File.ReadAllText(path);
                string process = Process.GetCurrentProcess().ProcessName;
                Assert.Contains(": " + process + "->Member first " + marker + Environment.NewLine, text);
                // With no caller passed, the line is expected to name this test method as the
                // caller.
                Assert.Contains(process + "->" + nameof(InsertAndInsertAsyncAppendLineToTodaysLogAndRaiseActionLog) + " second " + marker, text);
                Assert.EndsWith("second " + marker + Environment.NewLine, raised);
            }
            finally { AddLog.actionLog = null; }
        }

        [Fact]
        public async Task DeleteLogsRemovesOtherDaysAndKeepsToday()
        {
            // This makes sure today's file exists before the deletion runs.
            AddLog.Insert("today");
            string folder = Path.GetDirectoryName(typeof(AddLog).Assembly.Location);
            string old = Path.Combine(folder, "logs", "log-old.log");
            File.WriteAllText(old, "old");
            // Dated two days back, so the file counts as another day's log.
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-2));

            await AddLog.DeleteLogs(folder, "*.log");

            Assert.False(File.Exists(old));
            Assert.True(File.Exists(AddLog.GetLogPath()));
        }
    }
}
