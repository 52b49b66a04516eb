using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.Acoustics.Models
{
    /// <summary>
    /// Interface for the configurations of a pressure to depth calculation.
    /// </summary>
    public interface IDepthCalcEditingService
    {
        /// <summary>
        /// Gets the depth configurations available for a given survey.
        /// </summary>
        /// <param name="surveyId">Id of the survey.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>List of depth configurations.</returns>
        Task<List<DepthCalcConfig>> GetPressureToDepthCalculationsAsync(int surveyId, CancellationToken token, bool isSilent);

        /// <summary>
        /// Gets the depth calculation object from the given depth calculation id.
        /// </summary>
        /// <param name="id">Depth calculation id.</param>
        /// <param name="token">Cancellation token.</param>
        Task<DepthCalcConfig> GetPressureToDepthCalculationAsync(int id, CancellationToken token, bool silent);

        /// <summary>
        /// Asynchronously updates the described depth configuration. This will also change the transducer configuration it is associated with.
        /// </summary>
        /// <param name="config">Modified configuration.</param>
        /// <param name="token">Cancellation token.</param>
        /// <param name="isSilent">Whether the OperationPending event should be fired.</param>
        Task<bool> UpdateDepthCalcConfig(DepthCalcConfig config, CancellationToken token, bool isSilent);

        /// <summary>
        /// Method to remove the described depth calculation from the database.
        /// Will also remove the linked transducer configuration.
        /// </summary>
        Task<bool> RemovePressureToDepthCalculationAsync(int selectedItemId, CancellationToken cancellationToken, bool silent);
    }
}
