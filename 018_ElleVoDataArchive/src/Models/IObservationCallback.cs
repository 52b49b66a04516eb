using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
  /// <summary>
  /// Lets a consumer claim incoming observations.
  /// </summary>
  public interface IObservationCallback
  {
    /// <summary>
    /// Observation callback method. 
    /// </summary>
    /// <param name="observation">incoming observation</param>
    /// <returns>True if this callback captures this observation, otherwise false.</returns>
    bool OnObservation(Observation observation);
  }
}
