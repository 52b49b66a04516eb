/*
 * Source that runs an asynchronous simulation observing a cancellation token.
 */
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Calculations.RigidBody.Models
{
    public interface ISimulatedObservationSource
    {
        Task ExecuteSimulationAsync(CancellationToken stoppingToken);
    }
}
