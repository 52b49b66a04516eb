/*
 * Runs each added job on the thread pool with the shared cancellation token, and ignores new jobs
 * once that token is cancelled.
 */
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;
using ElleVo.NetworkService.DataLinks.Models;

namespace ElleVo.NetworkService.Models
{
    [Export(typeof (IJobRunner))]
    class NetworkJobRunner : IJobRunner
    {
        public void AddJob(Job job)
        {
            if(CancellationToken.IsCancellationRequested)
                return;

            // Passing the token to Task.Run as well keeps a job from starting if cancellation
            // arrives before it is scheduled.
            Task.Run(() => job.DoWork(CancellationToken), CancellationToken);
        }

        public CancellationToken CancellationToken { get; set; } = CancellationToken.None;
    }
}
