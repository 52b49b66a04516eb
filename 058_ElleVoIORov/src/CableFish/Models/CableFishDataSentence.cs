/*
 * Turns one already-split Cable Fish input line into a typed data sentence. The constructor takes
 * exactly nine text fields. It reads pitch, roll, altitude, depth, water depth and layback through
 * the Helpers extension methods, which look up each field by the integer value of a Fields member
 * and parse it with the invariant culture. Easting and northing are read straight from positions 6
 * and 7. Empty or non-numeric fields do not throw; they become Length.Invalid, Angle.Invalid or
 * NaN.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.IO.Rov.CableFish.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Rov.CableFish.Models
{
  public class CableFishDataSentence : DataSentence
  {
    public CableFishDataSentence(TimeSpan systemTime, string[] fields) : base(systemTime)
    {
      // Together with the next check this requires exactly nine fields; a shorter or longer split
      // line never produces a sentence.
      if (fields.Length < 9) { throw new ArgumentException("Cable Fish input message conatins too few fields"); }
      if (fields.Length > 9) { throw new ArgumentException("Cable Fish input message conatins too many fields"); }

      Pitch = fields.GetAngle(Fields.Pitch);
      Altitude = fields.GetLength(Fields.Altitude);
      Depth = fields.GetLength(Fields.Depth);
      Roll = fields.GetAngle(Fields.Roll);
      WaterDepth = fields.GetLength(Fields.WaterDepth);
      // Easting and northing are plain doubles, so an empty or non-numeric value becomes
      // double.NaN, much as the other fields become Invalid.
      Easting = double.TryParse(fields[6], NumberStyles.Float, CultureInfo.InvariantCulture, out var easting) ? easting : double.NaN;
      Northing = double.TryParse(fields[7], NumberStyles.Float, CultureInfo.InvariantCulture, out var northing) ? northing : double.NaN;
      Layback = fields.GetLength(Fields.Layback);
    }

    public Angle Pitch { get; set; }
    public Length Altitude { get; set; }
    public Length Depth { get; set; }
    public Angle Roll { get; set; }
    public Length WaterDepth { get; set; }
    public double Easting { get; set; }
    public double Northing { get; set; }
    public Length Layback { get; set; }

    /// <summary>
    /// A new view model wrapping this sentence is created on each read of the property.
    /// </summary>
    public override DataSentenceViewModel ViewModel => new CableFishSentenceViewModel(this);
  }

  internal static class Helpers
  {
    /// <summary>
    /// Uses the enum member's integer value as the array index, so the Fields numbering must match
    /// the field positions in the split line.
    /// </summary>
    public static string Get(this string[] fields, Fields field)
    {
      return fields[(int)field];
    }

    private static Length ParseLength(string value, LengthUnit unit, double scaleFactor = 1.0)
    {
      // Empty strings and values that do not parse under the invariant culture give
      // Length.Invalid. Otherwise the number is multiplied by scaleFactor before conversion, e.g.
      // "12.5" with the default factor 1.0 and meters gives 12.5 m.
      if (value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        return Length.FromUnit(result * scaleFactor, unit);

      return Length.Invalid;
    }

    private static Angle ParseAngle(string value, AngleUnit unit, double scaleFactor = 1.0)
    {
      if (value.Length > 0 && double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
        return Angle.FromUnit(result * scaleFactor, unit);

      return Angle.Invalid;
    }

    public static Length GetLength(this string[] split, Fields field, LengthUnit unit = LengthUnit.Meters)
    {
      return ParseLength(split.Get(field), unit);
    }

    public static Angle GetAngle(this string[] split, Fields field, AngleUnit unit = AngleUnit.Degrees)
    {
      return ParseAngle(split.Get(field), unit);
    }
  }
}
