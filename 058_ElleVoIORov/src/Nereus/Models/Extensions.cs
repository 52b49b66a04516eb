/*
 * Helpers for the Nereus output: writing a position as comma-joined latitude and longitude,
 * reading an observation's value only while it is fresh enough, and turning a line-ending option
 * into its control characters.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Rov.Nereus.Models
{
    internal static class Extensions
    {
        /// <summary>
        /// The cast truncates toward zero and % keeps the sign, so -3.75 gives (-3, -0.75).
        /// </summary>
        static (int Int, double Frac) SplitDouble(this double value)
        {
            var i = (int) value;
            var frac = value % 1;
            return (i, frac);
        }

        public static string FormatNereus(this Geographic2D pos)
        {
            var ret = string.Empty;
            var lat = pos.Lat;
            var lon = pos.Lon;

            var slat = lat.ToAradoFormat(3);
            var slon = lon.ToAradoFormat(3);
            ret += slat + "," + slon;
            return ret;
        }

        public static TU GetObsValue<T, TU>(this T obs, TimeSpan maxAge, Func<T,TU> getValueFunc, TU defaultReturn)
        where T:Observation 
        {
            // An observation whose Age equals maxAge still counts as fresh; null or older returns
            // defaultReturn.
            if (obs != null && obs.Age <= maxAge)
            {
                return getValueFunc(obs);
            }

            return defaultReturn;
        }

        public static string ToLineEndingString(this LineEndingOption option)
        {
            switch (option)
            {
                case LineEndingOption.None:
                    return string.Empty;
                case LineEndingOption.CRLF:
                    return "\r\n";
                case LineEndingOption.LF:
                    return "\n";
                case LineEndingOption.CR:
                    return "\r";
                default:
                    // Any option outside the four handled values throws.
                    throw new NotImplementedException();
            }
        }
    }
}
