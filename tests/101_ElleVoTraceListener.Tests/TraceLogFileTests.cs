/*
 * Writes log items to a per-day file in a temporary folder, then reads back everything or only the
 * newest few, and checks that a line it cannot split is skipped. Each test gets its own folder,
 * which Dispose deletes once the test has run.
 */
using System;
using System.IO;
using System.Linq;
using ElleVo.Common.Time;
using ElleVo.TraceListener.Models;
using Xunit;

namespace ElleVo.TraceListener.Tests
{
    public class TraceLogFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets a fresh folder.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "h22-log-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The folder may not exist if a test failed before it wrote anything.
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
        }

        /// <summary>
        /// Stamps of today (the file's day), to whole seconds as the file keeps them.
        /// </summary>
        private static DateTime Today(int hour, int minute, int second)
        {
            // Times fall on today's UTC date from TimeController, so every item goes into the same
            // day's file.
            return TimeController.UtcNow.Date.Add(new TimeSpan(hour, minute, second));
        }

        [Fact]
        public void LoggedItemsAreReadBackFromTheDaysFileAfterReopening()
        {
            var logFile = new TraceLogFile(folder);
            logFile.Log(new LogItem(Today(0, 0, 1), "Info", "Started"));
            // An empty category must survive the round trip as an empty string.
            logFile.Log(new LogItem(Today(13, 45, 30), "", "Device connected"));
            logFile.Log(new LogItem(Today(23, 59, 59), "Error", "Port closed"));
            // The file is closed before a second instance reads it.
            logFile.Close();

            // One file named after the day as yyyy-MM-dd.log, with nothing else in the folder.
            var expectedName = TimeController.UtcNow.Date.ToString("yyyy-MM-dd") + ".log";
            Assert.Equal(new[] { expectedName }, Directory.GetFiles(folder).Select(Path.GetFileName));

            // Asking for 10 items when only 3 were written returns all 3.
            var items = new TraceLogFile(folder).GetLastLogItems(10);

            // Items come back oldest first, with times to the whole second.
            Assert.Equal(new[] { Today(0, 0, 1), Today(13, 45, 30), Today(23, 59, 59) }, items.Select(i => i.TimeStamp));
            Assert.Equal(new[] { "Info", "", "Error" }, items.Select(i => i.Category));
            Assert.Equal(new[] { "Started", "Device connected", "Port closed" }, items.Select(i => i.Message));
        }

        [Fact]
        public void OnlyTheLastItemsAreReadWhenFewerAreAsked()
        {
            var logFile = new TraceLogFile(folder);
            for (var i = 1; i <= 5; i++)
            {
                logFile.Log(new LogItem(Today(10, 0, i), "Info", "Message " + i));
            }

            // Read from the same instance without closing it; the two newest come back oldest
            // first.
            var items = logFile.GetLastLogItems(2);

            Assert.Equal(new[] { "Message 4", "Message 5" }, items.Select(i => i.Message));
        }

        /// <summary>
        /// A message holding the field separator cannot be split back into its three fields, so
        /// its line is skipped; the lines around it still load.
        /// </summary>
        [Fact]
        public void LineWithTheSeparatorInItsMessageIsSkipped()
        {
            var logFile = new TraceLogFile(folder);
            logFile.Log(new LogItem(Today(8, 0, 0), "Info", "first"));
            logFile.Log(new LogItem(Today(8, 0, 1), "Info", "a|b"));
            logFile.Log(new LogItem(Today(8, 0, 2), "Info", "last"));

            var items = logFile.GetLastLogItems(10);

            // The item around the bad line still load, and the order is kept.
            Assert.Equal(new[] { "first", "last" }, items.Select(i => i.Message));
        }
    }
}
