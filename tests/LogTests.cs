/*
 * Logs from four threads at once, 500 lines each alternating INFO and ERROR, then checks that all
 * 2000 lines reached Log.LogEvents as time, bracketed level and message, with each thread's lines
 * in their order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using MainApp;
using Xunit;

namespace Tests
{
    public class LogTests
    {
        [Fact]
        public void AddFromWorkerThreadsKeepsEveryLineFormattedAndInOrder()
        {
            const int perThread = 500;
            var workers = Enumerable.Range(0, 4).Select(w => new Thread(() =>
            {
                for (int i = 0; i < perThread; i++)
                    Log.Add(i % 2 == 0 ? Log.LOG_LEVEL_e.INFO : Log.LOG_LEVEL_e.ERROR, $"logtest w{w} #{i}");
            })).ToList();
            workers.ForEach(t => t.Start());
            // The 10 s timeout fails the test instead of hanging it.
            workers.ForEach(t => Assert.True(t.Join(10000)));

            List<string> lines;
            // The filter drops lines that other code logged.
            lock (Log.SyncRoot)
                lines = Log.LogEvents.Where(l => l.Contains(" logtest w")).ToList();

            Assert.Equal(4 * perThread, lines.Count);
            for (int w = 0; w < 4; w++)
            {
                var own = lines.Where(l => l.Contains($" logtest w{w} #")).ToList();
                for (int i = 0; i < perThread; i++)
                {
                    string level = i % 2 == 0 ? "INFO" : "ERROR";
                    Assert.Matches(new Regex($@"^\d\d:\d\d:\d\d \[{level}\] logtest w{w} #{i}$"), own[i]);
                }
            }
        }
    }
}
