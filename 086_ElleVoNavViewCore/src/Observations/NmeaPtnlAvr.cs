/*
 * Parses a comma-split PTNL,AVR sentence into yaw, tilt, range, fix quality, PDOP and satellite
 * count. It can also write these fields back out as a checksummed sentence. The system-time
 * constructor sets yaw, tilt and range to invalid values. The parsing constructor chains to it, so
 * a field that fails to parse stays invalid instead of becoming zero. ToObservations reports the
 * tilt as a pitch/roll observation unless the fix is Autonomous.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;


namespace ElleVo.NavViewCore.Observations
{
  [ObservationTypes(ObservationType.PitchRoll)]
  [DataSentenceDescriptor("PTNL,AVR")]
  public class NmeaPtnlAvr : NmeaSentence
  {
    public NmeaPtnlAvr(TimeSpan systemTime) : base(systemTime)
    {
      Yaw   = Angle.Invalid;
      Tilt  = Angle.Invalid;
      Range = Length.Invalid;
    }

    public NmeaPtnlAvr(TimeSpan systemTime, string[] split) : this(systemTime)
    {
      if (split.Length < 13)
      {
        throw new ArgumentOutOfRangeException();
      }

      if (!split[0].EndsWith("PTNL") || !split[1].EndsWith("AVR"))
      {
        throw new ArgumentException();
      }

      // The time field is hhmmss with optional fractional seconds, so six or more characters are
      // needed; "123519.25" gives 12 h 35 min 19 s 250 ms, with the fraction truncated.
      if (split[2].Length > 5)
      {
        var hours   = int.Parse(split[2].Substring(0, 2));
        var minutes = int.Parse(split[2].Substring(2, 2));
        var seconds = double.Parse(split[2].Substring(4), CultureInfo.InvariantCulture);

        var sec       = (int)seconds;
        var milliSec  = (int)((seconds - sec) * 1000);
        UtcTimeOfDay = new TimeSpan(0, hours, minutes, sec, milliSec);
      }

      if (double.TryParse(split[3], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var dblval))
      {
        Yaw = Angle.FromDegrees(dblval);
      }

      // Indexes 4 and 6 hold the labels Yaw and Tilt, as CodeSentence writes them, so only 3, 5
      // and 9 carry values.
      if (double.TryParse(split[5], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dblval))
      {
        Tilt = Angle.FromDegrees(dblval);
      }

      if (double.TryParse(split[9], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dblval))
      {
        Range = Length.FromMetres(dblval);
      }

      if (int.TryParse(split[10], out var val))
      {
        PtnlFixQuality = (PtnlFixQuality)val;
      }

      if (double.TryParse(split[11], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dblval))
      {
        Pdop = dblval;
      }

      if (int.TryParse(split[12], out val))
      {
        NumberOfSvs = val;
      }
      
    }

    public TimeSpan UtcTimeOfDay { get; set; }

    public Angle Yaw { get; set; }

    public Angle Tilt { get; set; }

    public Length Range { get; set; }

    public PtnlFixQuality PtnlFixQuality { get; set; }
    
    public double Pdop { get; set; }
    
    public int NumberOfSvs { get; set; }

    public override DataSentenceViewModel ViewModel => new NmeaPtnlAvrViewModel(this);

    public DateTime UtcDate
    {
      get
      {
        // The date is computed once from UtcTimeOfDay and cached; later changes to UtcTimeOfDay do
        // not refresh it.
        if (!_utcDate.HasValue)
        {
          _utcDate = Common.Time.TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);
        }

        return _utcDate.Value.Date;
      }
    }

    private DateTime? _utcDate;

    public override string CodeSentence()
    {
      // Invalid yaw, tilt or range are written as 0 and the fix quality as its integer value; the
      // checksum covers the text between '$' and '*'.
      var sentence = FormattableString.Invariant($"$PTNL,AVR,{UtcTime:HHmmss.f},{(Yaw.IsValid? Yaw.DecimalDegrees: 0):0.0000},Yaw,{(Tilt.IsValid ? Tilt.DecimalDegrees: 0):0.0000},Tilt,,,{(Range.IsValid? Range.Metres:0):0.000},{PtnlFixQuality:D},{Pdop:0.0},{NumberOfSvs:0}*");
      return $"{sentence}{GetChecksum(sentence)}\r\n";
    }

    public override List<Observation> ToObservations()
    {
      var observations = new List<Observation>();

      // Tilt is reported as pitch, and roll is left as Angle.Empty.
      if (PtnlFixQuality != PtnlFixQuality.Autonomous)
      {
        observations.Add(new PitchRollObservation(ActualSystemTime, Tilt, Angle.Empty));
      }

      return observations;
    }
  }
}
