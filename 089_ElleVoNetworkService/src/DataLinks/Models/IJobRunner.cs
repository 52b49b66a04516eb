/*
 * Takes Job instances through AddJob and carries a settable cancellation token.
 */
using System.Threading;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public interface IJobRunner
    {
        CancellationToken CancellationToken { get; set; }

        void AddJob(Job job);
    }
}
