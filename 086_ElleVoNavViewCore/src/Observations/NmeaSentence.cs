/*
 * Static helpers shared by NMEA sentence types. They locate the start of a message, check its
 * characters, and compute, append and verify the XOR checksum. They also measure latency between
 * system time and a message's UTC time. The latency overloads rely on TimeController to turn
 * system time and time-of-day values into UTC date-times.
 */
using System;
using System.Text.RegularExpressions;

using ElleVo.Common.Extensions;
using ElleVo.Common.Time;


namespace ElleVo.NavViewCore.Observations
{
  public abstract class NmeaSentence : DataSentence
  {
    protected NmeaSentence(TimeSpan systemTime) : base(systemTime)
    {
    }

    public string TalkerId { get; set; }

    /// <summary>
    ///   Removes device data preceding the start of the message.
    /// </summary>
    /// <param name="sentence"></param>
    /// <returns>
    ///   Cleaned up message with NULL if no start found
    /// </returns>
    public static string StartOfNmeaMessage(string sentence)
    {
      if (string.IsNullOrEmpty(sentence))
      {
        return null;
      }

      try
      {
        // Search for the start ('$') of the sentence for some devices
        foreach (var start in new[] {'$', '!'})
        {
          // '$' is searched before '!', so "xx!AB$CD" yields "$CD" even though '!' comes earlier.
          var index = sentence.IndexOf(start);
          if (index >= 0)
          {
            return index == 0 ? sentence : sentence.Substring(index);
          }
        }
        // Return null if not found
        return null;
      }
      catch
      {
        return null;
      }
    }

    public static bool IsANmeaMessage(string sentence)
    {
      // Only a '$' at position 0 counts; a sentence starting with '!' returns false.
      return sentence.IndexOf('$') == 0;
    }

    public static bool CheckForInvalidBytes(string sentence)
    {
      return !Regex.Match(sentence.ToLower(), "([^a-z0-9*$!+,.:-])  ").Success;
    }

    public static bool HasChecksum(string sentence)
    {
      var sen = sentence.TrimEnd('\r', '\n');
      var idx = sen.LastIndexOf("*");
      // True when exactly two characters follow the last '*' once trailing CR and LF are removed.
      return sen.Length - idx == 3;
    }

    public static string GetChecksum(string sentence)
    {
      var i = sentence.IndexOf('$');
      if (i < 0)
      {
        i = sentence.IndexOf('!');
      }

      byte sum = 0;
      if (i > -1)
      {
        var len = sentence.LastIndexOf('*');
        if (len == -1)
        {
          len = sentence.Length;
        }

        // XORs each character after the start marker up to the last '*' or the end; "$AB*" gives
        // 0x41 ^ 0x42 = 0x03, returned as "03". Without a start marker the result is "00".
        for (var j = (i + 1); j < len; j++)
        {
          sum ^= Convert.ToByte(sentence[j]);
        }
      }

      return sum.ToString("X2");
    }

    public static string AppendChecksum(string sentence)
    {
      if (sentence.StartsWith("$") || sentence.StartsWith("!"))
      {
        return $"{sentence}*{GetChecksum(sentence)}";
      }
      return sentence;
    }

    public static bool IsChecksumValid(string sentence)
    {
      // Only the last five characters are searched for '*'; a sentence with none there is
      // accepted.
      var i = sentence.LastIndexOf("*", sentence.Length - 1, 5);
      if (i == -1)
      {
        return true;
      }

      return (string.Compare(sentence.Substring(i + 1, 2), GetChecksum(sentence), true) == 0);
    }

    public static TimeSpan LatencyFromMessageTime(TimeSpan systemTime, TimeSpan utcTimeOfDay)
    {
      // Positive when the UTC derived from system time is later than the message time.
      return TimeController.UtcFromSystem(systemTime) - TimeController.UtcDateTimeFromUtcTimeOfDay(utcTimeOfDay);
    }

    public static TimeSpan LatencyFromMessageTime(TimeSpan systemTime, TimeSpan utcTimeOfDay, DateTime utcPivotDateTime)
    {
      return TimeController.UtcFromSystem(systemTime) - TimeController.UtcDateTimeFromUtcTimeOfDay(utcTimeOfDay, utcPivotDateTime);
    }

    public static TimeSpan LatencyFromMessageTime(TimeSpan systemTime, DateTime utcDateTime)
    {
      return TimeController.UtcFromSystem(systemTime) - utcDateTime;
    }
  }
}
