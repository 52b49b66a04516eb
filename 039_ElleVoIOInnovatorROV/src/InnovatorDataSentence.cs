/*
 * Turns one Innovator ROV line, already split into fields, into heading, depth, altitude, pitch
 * and roll values, and then into navigation observations. Each field is recognised by its first
 * letter, and the rest of the field is parsed as a number. A field that is not recognised or does
 * not parse is skipped, and its value stays invalid. Units from the options are applied at parse
 * time. The pitch and roll inversion flags are read from the same options object only when
 * ToObservations runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.InnovatorROV
{
  [ObservationTypes(ObservationType.HeadingRollPitch | ObservationType.Elevation)]
  public class InnovatorDataSentence : DataSentence
  {
    /// <summary>
    /// Every value starts invalid, so a field missing from the line produces no observation.
    /// </summary>
    public InnovatorDataSentence(TimeSpan systemTime)
      : base(systemTime)
    {
      Heading = Angle.Invalid;
      Depth = Length.Invalid;
      Altitude = Length.Invalid;
      Pitch = Angle.Invalid;
      Roll = Angle.Invalid;
    }

    public InnovatorDataSentence(TimeSpan systemTime, string[] split, InnovatorROVOptions innovatorROVOptions)
      : this(systemTime)
    {
      InnovatorROVOptions = innovatorROVOptions;

      foreach (var s in split)
      {
        // An empty field maps to a space and falls to default. A repeated letter overwrites the
        // earlier value only if its number parses. Example: field "D12.5" with DepthUnit Metre
        // gives Depth 12.5 m.
        switch (s.Length > 0 ? s[0] : ' ')
        {
          case 'A':
            // Invariant culture makes '.' the decimal separator whatever the machine's locale.
            if (double.TryParse(s.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double altitude))
            {
              Altitude = new Length(altitude, innovatorROVOptions.AltitudeUnit);
            }
            break;

          case 'H':
            if (double.TryParse(s.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double heading))
            {
              Heading = Angle.FromDegrees(heading);
            }
            break;

          case 'D':
            if (double.TryParse(s.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double depth))
            {
              Depth = new Length(depth, innovatorROVOptions.DepthUnit);
            }
            break;

          case 'P':
            if (double.TryParse(s.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double pitch))
            {
              Pitch = Angle.FromDegrees(pitch);
            }
            break;

          case 'R':
            if (double.TryParse(s.Substring(1), NumberStyles.Float, CultureInfo.InvariantCulture, out double roll))
            {
              Roll = Angle.FromDegrees(roll);
            }
            break;

          case 'Q':
          case 'S':
          case 'T':
          default:
            break;
        }
      }
    }

    public Angle  Heading  { get; protected set; }
    public Length Depth    { get; protected set; }
    public Length Altitude { get; protected set; }
    public Angle  Pitch    { get; protected set; }
    public Angle  Roll     { get; protected set; }

    public InnovatorROVOptions InnovatorROVOptions { get; protected set; }

    public override NavViewCore.Observations.ViewModels.DataSentenceViewModel ViewModel => new ViewModels.InnovatorDataSentenceViewModel(this);

    public override List<Observation> ToObservations()
    {
      var observations = new List<Observation>();

      if (Heading.IsValid)
        observations.Add(
          new HeadingObservation(
            ActualSystemTime,
            Heading));

      if (Depth.IsValid)       
        observations.Add(new ElevationObservation(
          ActualSystemTime,
          Depth.Inverse())); //Subsea depths down are negative numbers

      // Pitch and roll travel as one observation, so a line carrying only one of them yields none.
      // The -1 factor flips the sign when the matching option is set.
      if (Pitch.IsValid && Roll.IsValid)
        observations.Add(
          new PitchRollObservation(
            ActualSystemTime,
            Pitch.Multiply(InnovatorROVOptions.InvertPitch ? -1 : 1),
            Roll.Multiply(InnovatorROVOptions.InvertRoll ? -1 : 1)));

      return observations;
    }
  }
}
