/*
 * Parses ZDA sentences into a UTC DateTime plus local zone hours and minutes, and writes ZDA
 * sentences back out with a checksum. The byte constructor decodes ASCII and splits on both ','
 * and '*', so the checksum becomes its own element after the minutes field. Time, day, month and
 * year use int.Parse and throw when malformed. The zone fields fall back to 0.
 */
using System;
using System.Globalization;
using System.Text;

using ElleVo.NavViewCore.Observations.ViewModels;

using static System.String;


namespace ElleVo.NavViewCore.Observations
{
  public class NmeaZda : NmeaSentence, IMessageUtc
  {
    public NmeaZda(TimeSpan systemTime) : base(systemTime)
    {
    }

    public NmeaZda(TimeSpan systemTime, byte[] buffer, int offset, int count) : this(systemTime, System.Text.Encoding.ASCII.GetString(buffer, offset, count).Split(',', '*'))
    {
    }

    public NmeaZda(TimeSpan systemTime, string[] split) : base(systemTime)
    {
      //		0				 1          2   3   4    5   6
      // 		$GPZDA, hhmmss.ss, xx, xx, xxxx, xx, xx*hh<CR><LF

      if (split.Length < 7)
      {
        throw new ArgumentOutOfRangeException();
      }

      var year = 0;
      var month = 0;
      var day = 0;
      var hour = 0;
      var minute = 0;
      var second = 0;
      var millisecond = 0;

      // As in the other sentences, fields here are parsed with the invariant culture, so a comma
      // decimal separator never applies.
      hour = int.Parse(split[1].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
      minute = int.Parse(split[1].Substring(2, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
      second = int.Parse(split[1].Substring(4, 2), NumberStyles.Any, CultureInfo.InvariantCulture);

      // The fractional seconds may be given with a varying number of decimal places, e.g. .2510100
      if (split[1].Length > 7)
      {
        // "123456.25" gives 0.25 × 1000 = 250 ms.
        millisecond = (int)(double.Parse(split[1].Substring(6), NumberStyles.Any, CultureInfo.InvariantCulture) * 1000);
      }

      day = int.Parse(split[2], NumberStyles.Any, CultureInfo.InvariantCulture);
      month = int.Parse(split[3], NumberStyles.Any, CultureInfo.InvariantCulture);
      year = int.Parse(split[4], NumberStyles.Any, CultureInfo.InvariantCulture);

      MessageUtc = new DateTime(year, month, day, hour, minute, second, millisecond, DateTimeKind.Utc);

      // A failed TryParse leaves 0, so an empty zone field reads as no offset.
      int.TryParse(split[5], NumberStyles.Any, CultureInfo.InvariantCulture, out var localHours);
      LocalZoneHours = localHours;
      int.TryParse(split[6], NumberStyles.Any, CultureInfo.InvariantCulture, out var localMinutes);
      LocalZoneMinutes = localMinutes;
    }

    public DateTime MessageUtc { get; }

    public int LocalZoneHours { get; set; }

    public int LocalZoneMinutes { get; set; }

    public override DataSentenceViewModel ViewModel => new NmeaZdaViewModel(this);

    public override string CodeSentence()
    {
      // The GP default is stored on the instance, so it also applies to later calls.
      if (String.IsNullOrWhiteSpace(TalkerId))
      {
        TalkerId = "GP";
      }
      // The commas inside the format are literal, so time, day, month and year come from one
      // value; the zone is always written as 00,00.
      var sentence = $"${TalkerId}ZDA,{UtcTime:HHmmss.ff,dd,MM,yyyy},00,00*";
      return $"{sentence}{GetChecksum(sentence)}\r\n";
    }

    public static bool ThisIsMe(string header)
    {
      return header.EndsWith("ZDA");
    }

    public static string FormatZda(DateTime dateTime, TimeSpan offset)
    {
      // Time, day, month and year are all taken from the value converted to UTC.
      var zda = new StringBuilder(string.Format("$GPZDA,{0:HHmmss.fff},{1:00},{2:00},{3:0000},{4:00},{5:00}*", dateTime.ToUniversalTime(), dateTime.ToUniversalTime().Day, dateTime.ToUniversalTime().Month, dateTime.ToUniversalTime().Year, offset.Hours, offset.Minutes));
      // AppendLine adds the platform newline after the checksum.
      zda.AppendLine(GetChecksum(zda.ToString()));
      return zda.ToString();
    }
  }
}
