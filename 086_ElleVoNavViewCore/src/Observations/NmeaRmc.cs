/*
 * Parses a comma-split RMC sentence into UTC time and date, a validity flag, a latitude/longitude
 * pair, speed over ground, track made good and magnetic variation. Field positions come from the
 * private Field enum, and the MinimumLength check guards every index it names. Speed, track and
 * variation fall back to invalid values when TryParse fails. The time, date and position blocks
 * are filled only when their text is long enough. MessageUtc rebuilds a full UTC date-time from
 * the time of day alone through TimeController, not from the parsed UtcDate.
 */
using System;
using System.Globalization;

using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.NavViewCore.Observations
{
  public class NmeaRmc : NmeaSentence, IMessageUtc
  {
    public NmeaRmc(TimeSpan systemTime, string[] split, IGeographic2DCrs geographic2DCrs) : base(systemTime)
    {
      Geographic2DCrs = geographic2DCrs;
      if (split.Length < (int) Field.MinimumLength)
      {
        throw new ArgumentOutOfRangeException();
      }

      if (!split[(int) Field.Type].EndsWith("RMC"))
      {
        throw new ArgumentException();
      }

      // Time and date are set together, and only when both fields are present; otherwise
      // UtcTimeOfDay and UtcDate keep their default values.
      if (split[(int) Field.UtcTime].Length > 5 && split[(int) Field.UtcDate].Length >= 6)
      {
        var hours   = int.Parse(split[(int) Field.UtcTime].Substring(0, 2));
        var minutes = int.Parse(split[(int) Field.UtcTime].Substring(2, 2));
        var seconds = double.Parse(split[(int) Field.UtcTime].Substring(4), CultureInfo.InvariantCulture);

        var sec       = (int) seconds;
        var milliSec  = (int) ((seconds - sec) * 1000);
        UtcTimeOfDay = new TimeSpan(0, hours, minutes, sec, milliSec);

        var day  = int.Parse(split[(int) Field.UtcDate].Substring(0, 2));
        var month = int.Parse(split[(int) Field.UtcDate].Substring(2, 2));
        var year  = int.Parse(split[(int) Field.UtcDate].Substring(4, 2));

        // Two-digit years below 90 are taken as 20xx, so "120623" gives day 12, month 6 and year
        // 2023.
        if (year < 90)
        {
          year += 2000;
        }

        UtcDate = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
      }

      if (split[(int) Field.Status][0] == 'A')
      {
        IsValid = true;
      }

      // Latitude is ddmm.mmmm and longitude dddmm.mmmm, so the first two or three characters are
      // whole degrees and the rest are minutes. For example, "4807.038" gives 48 + 7.038/60 =
      // 48.1173 degrees.
      if ((split[(int) Field.Latitude].Length > 2) && (split[(int) Field.LatitudeHemi].Length > 0) &&
          (split[(int) Field.Longitude].Length > 4) && (split[(int) Field.LongitudeHemi].Length > 0))
      {
        var deg = double.Parse(split[(int) Field.Latitude].Substring(0, 2));
        var min = double.Parse(split[(int) Field.Latitude].Substring(2), CultureInfo.InvariantCulture);
        var lat = deg + (min/60.0);
        // Southern latitudes and western longitudes become negative.
        if (split[(int) Field.LatitudeHemi][0] == 'S')
        {
          lat = -lat;
        }

        deg = double.Parse(split[(int) Field.Longitude].Substring(0, 3));
        min = double.Parse(split[(int) Field.Longitude].Substring(3), CultureInfo.InvariantCulture);
        var lon = deg + (min/60.0);
        if (split[(int) Field.LongitudeHemi][0] == 'W')
        {
          lon = -lon;
        }

        Geographic2D = new Geographic2D(new Latitude(lat), new Longitude(lon));
      }

      if (double.TryParse(split[(int) Field.SpeedOverGround], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var d))
      {
        SpeedOverGround = Speed.FromKnots(d);
      }
      else
      {
        SpeedOverGround = Speed.Invalid;
      }

      if (double.TryParse(split[(int) Field.TrackMadeGood], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
      {
        TrackMadeGood = new Angle(d, AngleUnit.Degrees);
      }
      else
      {
        TrackMadeGood = Angle.Invalid;
      }

      if (double.TryParse(split[(int) Field.MagneticVar], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out d))
      {
        // East variation is stored as a negative angle and west as positive.
        if (split[(int) Field.MagneticVarDir][0] == 'E')
        {
          MagneticVariation = new Angle(-d, AngleUnit.Degrees);
        }
        else
        {
          MagneticVariation = new Angle(d, AngleUnit.Degrees);
        }
      }
      else
      {
        MagneticVariation = Angle.Invalid;
      }
    }

    public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);

    public bool IsValid { get; protected set; }

    public TimeSpan UtcTimeOfDay { get; set; }

    public DateTime UtcDate { get; set; }

    public Geographic2D Geographic2D { get; protected set; }

    public Speed SpeedOverGround { get; set; }

    public Angle TrackMadeGood { get; set; }

    public Angle MagneticVariation { get; set; }

    public IGeographic2DCrs Geographic2DCrs { get; protected set; }

    public override DataSentenceViewModel ViewModel => new NmeaRmcViewModel(this);

    #region GPRMC Field Definitions

    /// <summary>
    /// Zero-based positions after splitting on commas, with index 0 holding the sentence type.
    /// MinimumLength is the number of fields read, not a field of its own.
    /// </summary>
    private enum Field
    {
      Type            = 0,
      UtcTime         = 1,
      Status          = 2,
      Latitude        = 3,
      LatitudeHemi    = 4,
      Longitude       = 5,
      LongitudeHemi   = 6,
      SpeedOverGround = 7,
      TrackMadeGood   = 8,
      UtcDate         = 9,
      MagneticVar     = 10,
      MagneticVarDir  = 11,
      MinimumLength   = 12
    }

    #endregion
  }
}
