using System;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.NetworkService.DataLinks.Models;
using Xunit;

namespace ElleVo.NetworkService.Tests
{
    public class JobExAsyncTests
    {
        // A job with an argument reports its outcome once its task has ended: not while it still
        // runs, and a failure after an await goes to OnError.
        [Fact]
        public void JobWithArgument_ReportsTheOutcomeWhenItsTaskEnds()
        {
            var running = new TaskCompletionSource<bool>();
            var completed = 0;
            var failed = new TaskCompletionSource<Exception>();
            var job = new JobExAsync<string>(async (message, token) =>
                {
                    await running.Task;
                    throw new InvalidOperationException(message);
                },
                "link down", () => Interlocked.Increment(ref completed), ex => failed.TrySetResult(ex));

            job.DoWork(CancellationToken.None);
            Assert.Equal(0, completed);

            running.SetResult(true);
            Assert.True(failed.Task.Wait(TimeSpan.FromSeconds(5)));
            Assert.Equal("link down", failed.Task.Result.Message);
            Assert.Equal(0, completed);
        }
    }
}
