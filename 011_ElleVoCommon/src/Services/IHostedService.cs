using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Common.Services
{
    /// <summary>
    /// Convention of using a hosted service. Host services represent hosted 4DView tasks that are long running. They should be instantiable as part of the 
    /// composition of the application so a MEF import should be added to get these instantiated.
    /// </summary>
    public interface IHostedService
    {
        /// <summary>
        /// The background task. Should make provision for the cancellation token
        /// to break from its operation.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Awaitable.</returns>
        Task StartAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Cleanup method.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>Awaitable.</returns>
        Task StopAsync(CancellationToken cancellationToken);
    }
}
