// Strategy-based NMEA formatter factory for UsblOutput

#nullable enable
using System;
using System.Text;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;


using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.IO.Usbl.Models
{
    /// <summary>
    /// Maps a configured output format to a sentence formatter; only one format is wired up here.
    /// </summary>
    internal static class FormatterFactory
    {
        /// <summary>
        /// The returned delegate's parameters line up with FormatSSBRadiansLatLon; any OutputFormat
        /// other than SSB_Radians_LatLon yields null, so callers must check before invoking.
        /// </summary>
        public static Func<Geographic2DObservation, Length, string, bool, Length, string>? Create(UsblOutputConfig config)
        {
            if (config.OutputFormat == OutputFormat.SSB_Radians_LatLon)
                return FormatSSBRadiansLatLon;

            return null;

        }

        /// <summary>
        /// Build the bare $PSIMSSB NMEA sentence from the current Geographic2DObservation.
        /// Format (example from original implementation):
        /// $PSIMSSB,HHMMSS.hh,CODE,A,,R,N,M,lat_rad,lon_rad,elev_m,sigma_m,N,,*CHK
        /// </summary>
        public static string FormatSSBRadiansLatLon(Geographic2DObservation obs, Length elevation, string code, bool overrideSigma, Length sigmaOverrideValue)
        {
            var sb = new StringBuilder();
            sb.Append("$PSIMSSB,");
            // Two-digit hundredths of a second, e.g. 14:03:07.25 becomes "140307.25".
            sb.Append(obs.UtcTime.ToString("HHmmss.ff"));
            sb.Append("," + code + ",A,,R,N,M,");

            // The observation position is held in the working datum and is converted to WGS84
            // before the angles are written.
            Geographic2D gps = Geodesy.Instance.WGS84.FromWorking(obs.Geographic2D);
            // Invariant formatting keeps '.' as the decimal separator whatever the machine
            // culture; 0.5 rad prints as "0.5000000000".
            sb.Append(FormattableString.Invariant($"{gps.Lat.Radians:F10},"));
            sb.Append(FormattableString.Invariant($"{gps.Lon.Radians:F10},"));
            sb.Append(FormattableString.Invariant($"{elevation.Metres:F3},"));

            // The override wins only when requested and valid. Otherwise the latitude sigma is
            // used, and if that is invalid the field is left empty but keeps its comma, so later
            // fields stay in position.
            if (overrideSigma && sigmaOverrideValue.IsValid)
                sb.Append(FormattableString.Invariant($"{sigmaOverrideValue.Metres:F2},"));
            else
                sb.Append(obs.SigmaLatitude.IsValid ? FormattableString.Invariant($"{obs.SigmaLatitude.Metres:F2},") : ",");

            sb.Append("N"); // metric
            sb.Append(",");
            sb.Append(",");
            // The checksum is taken over the whole text built so far, before '*' is appended.
            sb.Append("*" + NmeaSentence.GetChecksum(sb.ToString()));
            sb.Append("\r\n");

            return sb.ToString();
        }
    }
}
