using System;

using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Models
{
  /// <summary>
  /// How many input observations are kept before storage.
  /// </summary>
  public enum DecimationStrategyType
  {
    None = 0, //no decimation, stream all input observations
    All = None, // the name the recording settings give "no decimation"
    MinInterval, //output value if it falls x time after previously output value
    Bookend, // similar to MinInterval but doesn't output observations between start and end bookend values
  }

  public interface IDecimationStrategy
  {
    void Trigger(TimeSpan systemTime);
  }

  public interface IDecimationStrategy<T> : IDecimationStrategy
  {
    /// <summary>
    /// True when the value is kept; previous returns the value before it.
    /// </summary>
    bool AcceptValue(T value, out T previous);
  }
}
