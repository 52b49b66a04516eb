/*
 * A position sample with a system time, a 2D geographic position and an elevation. It compares
 * against a TimeSpan by its system time and can interpolate toward a later sample. UtcTime and Age
 * are worked out from the TimeController on each read, so Age grows as time passes.
 */
using System;
using ElleVo.Geodetics;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.Guidance.Models
{
  public class GuidancePosition : ISystemTime, IComparable<System.TimeSpan>
  {
    public System.TimeSpan SystemTime { get; set; }

    /// <summary>
    ///   UTC time corresponding to <see cref="SystemTime" />.
    /// </summary>
    public System.DateTime UtcTime
    {
      get { return Common.Time.TimeController.UtcFromSystem(this.SystemTime); }
    }

    /// <summary>
    /// Age of <see cref="SystemTime"/>.
    /// </summary>
    public System.TimeSpan Age
    {
      get { return TimeController.SystemNow - this.SystemTime; }
    }

    public LazyGeographic2D Geographic2D { get; set; }

    public Length Elevation { get; set; }

    public Geographic3D Geographic3D
    {
      get { 
        return new Geographic3D(Geographic2D, Elevation);
      }
    }

    public int CompareTo(TimeSpan other)
    {
      // Ordering uses only SystemTime, so two samples taken at the same time compare equal
      // whatever their positions.
      return SystemTime.CompareTo(other);
    }

    public GuidancePosition Lerp(GuidancePosition nextObs, TimeSpan time)
    {
      // Fraction of the way from this sample to nextObs. Example: this sample at 10 s, next at 20
      // s and time 12.5 s gives 0.25. Times outside that span give fractions below 0 or above 1.
      // If both samples share a system time, the divisor is zero and the result is NaN or
      // infinity.
      var percent = (time.Ticks - this.SystemTime.Ticks) /
                    (double) (nextObs.SystemTime.Ticks - this.SystemTime.Ticks);
      var diffLat = nextObs.Geographic2D.Geographic2D.Lat - this.Geographic2D.Geographic2D.Lat;
      // With a fraction of 0.25, latitude moves a quarter of the way from this latitude toward the
      // next one; longitude and elevation follow the same rule.
      var lat = this.Geographic2D.Geographic2D.Lat.Add(diffLat * percent);
      var diffLon = nextObs.Geographic2D.Geographic2D.Lon - this.Geographic2D.Geographic2D.Lon;
      var lon = this.Geographic2D.Geographic2D.Lon.Add(diffLon * percent);
      var diffElv = nextObs.Elevation - this.Elevation;
      var elv = this.Elevation.Add(diffElv * percent);
      // The CRS code of the result comes from this sample, not from nextObs.
      var geographic = new Geographic2D(lat, lon, this.Geographic2D.Geographic2D.CrsCode);
      // SystemTime is not set on the result, so it keeps its default of zero.
      return new GuidancePosition
      {
        Geographic2D = geographic,
        Elevation = elv
      };
    }
  }
}
