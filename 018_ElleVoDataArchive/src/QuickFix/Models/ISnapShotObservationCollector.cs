/*
 * Turns a snapshot collector's subscription on and off.
 */
namespace ElleVo.DataArchive.QuickFix.Models
{
  public interface ISnapShotObservationCollector
  {
    void Subscribe();
    void Unsubscribe();
  }
}
