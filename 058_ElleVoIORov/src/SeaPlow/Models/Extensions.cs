/*
 * Helpers for the SeaPlow models: one reads a value from an observation only while it is recent
 * enough, and the other maps a line-ending option to its characters.
 */
using System;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.SeaPlow.Models
{
  static class Extensions
  {
    public static TU GetObsValue<T, TU>(this T obs, TimeSpan maxAge, Func<T, TU> getValueFunc, TU defaultReturn)
      where T : Observation
    {
      // A null observation, or one older than maxAge, yields defaultReturn. With maxAge 30 s, an
      // age of exactly 30 s returns the value and 31 s returns the default.
      if (obs is not null && obs.Age <= maxAge)
      {
        return getValueFunc.Invoke(obs);
      }

      return defaultReturn;
    }

    public static string ToLineEndingString(this LineEndingOption option)
    {
      switch (option)
      {
        case LineEndingOption.None: return string.Empty;
        case LineEndingOption.CRLF: return "\r\n";
        case LineEndingOption.LF: return "\n";
        case LineEndingOption.CR: return "\r";
        // Any option value outside the four handled cases throws.
        default: throw new NotImplementedException();
      }
    }
  }
}
