/*
 * Parses a comma-split ROV sentence whose first five values after the type are heading, pitch,
 * roll, altitude and depth. All five are required and read with double.Parse, so a malformed value
 * throws. Both lengths use the unit the caller passes in. Temperature, telemetry state and comment
 * are read only when the split is long enough.
 */
using System;
using System.Globalization;
using System.Collections.Generic;

using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.NavViewCore.Observations
{
  public class NmeaRov : NmeaSentence
  {
    public NmeaRov(TimeSpan systemTime, string[] split, LengthUnit lengthUnit) : base(systemTime)
    {
      if (split.Length < 6)
      {
        throw new ArgumentOutOfRangeException();
      }

      if (!split[0].EndsWith("ROV"))
      {
        throw new ArgumentException();
      }

      Heading = new Angle(double.Parse(split[1], CultureInfo.InvariantCulture), AngleUnit.Degrees);
      Pitch   = new Angle(double.Parse(split[2], CultureInfo.InvariantCulture), AngleUnit.Degrees);
      Roll    = new Angle(double.Parse(split[3], CultureInfo.InvariantCulture), AngleUnit.Degrees);
      Altitude  = new Length(double.Parse(split[4], CultureInfo.InvariantCulture), lengthUnit);
      Depth   = new Length(double.Parse(split[5], CultureInfo.InvariantCulture), lengthUnit);

      // Temperature at index 6 is read only when more than seven fields exist; index 7 itself is
      // never read.
      if (split.Length > 7)
      {
        if (double.TryParse(split[6], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var temp))
        {
          Temperature = temp;
        }
      }

      if (split.Length > 8)
      {
        if (int.TryParse(split[8], out var telemetry))
        {
          TelemetryState = telemetry;
        }
      }

      if (split.Length > 9)
      {
        Comment = split[9];
      }
    }

    public Angle Heading { get; protected set; }

    public Angle Pitch { get; protected set; }

    public Angle Roll { get; protected set; }

    public Length Altitude { get; protected set; }

    public Length Depth { get; protected set; }

    public double Temperature { get; protected set; }

    public int TelemetryState { get; set; }

    public string Comment { get; protected set; }

    public override DataSentenceViewModel ViewModel => new NmeaRovViewModel(this);

    public override List<Observation> ToObservations()
    {
      // Depth is inverted to give elevation, so a depth of 12 becomes an elevation of -12, while
      // altitude is reported as a distance.
      return new List<Observation>
      {
        new HeadingObservation(ActualSystemTime, Heading), new PitchRollObservation(ActualSystemTime, Pitch, Roll),
        new ElevationObservation(ActualSystemTime, Depth.Inverse()), new DistanceObservation(ActualSystemTime, Altitude)
      };
    }
  }
}
