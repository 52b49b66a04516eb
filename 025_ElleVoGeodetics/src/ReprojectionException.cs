using System;

namespace ElleVo.Geodetics {
  /// <summary>
  /// Represents a reprojection error
  /// </summary>
  public class ReprojectionException : Exception {
    /// <summary>
    /// Thrown by the reprojection delegates when an input coordinate is null, of the wrong type or
    /// in the wrong CRS.
    /// </summary>
    public ReprojectionException(string message) : base(message) { }
  }
}
