using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
  /// <summary>
  /// Gathers observations from one data source and counts what it accepted, rejected or filtered.
  /// </summary>
  public interface IObservationCollector
  {
    Guid Id { get; }

    /// <summary>
    /// Human-readable identifier which describes where the observations are generated from.
    /// </summary>
    string Name { get; }
    string Description { get; }

    DataSource DataSource { get; }

    int Accepted { get; }
    int Rejected { get; }
    int Filtered { get; }

    /// <summary>
    /// Takes a system time, matching the trigger on decimation strategies.
    /// </summary>
    void Trigger(TimeSpan systemTime);
  }
}
