using ElleVo.Common.Coordinates;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace ElleVo.NavViewCore.Routes
{
    /// <summary>
    /// An IRouteFormatter for the KongsbergAutoTrack format
    /// </summary>
    public class KongsbergAutoTrack : IRouteFormatter
    {
        private Geodetics.IGeographic2DCrs outputCrs;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="trackName">Track name</param>
        /// <param name="outputCrs">Output CRS</param>
        public KongsbergAutoTrack(string trackName, Geodetics.IGeographic2DCrs outputCrs)
        {
            TrackName = trackName;
            this.outputCrs = outputCrs;
        }

        /// <summary>
        /// The Track Name
        /// </summary>
        public string TrackName { get; private set; }

        /// <summary>
        /// Turns a node into a string for output in the Kongsberg AutoTrack format
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="index">Node index number</param>
        /// <returns></returns>
        public string FormatNode(ExportNode node, int index)
        {
            Common.Coordinates.Geographic2D latLon = outputCrs.FromWorking(node.Geographic2D);

            // Only the first letter of the hemisphere name is written, so the enum names must
            // begin with N/S and E/W for the field to read correctly.
            string WPHemisNS = latLon.Lat.Hemisphere.ToString().Substring(0, 1);
            // Degrees are written unsigned because the hemisphere letter carries the sign.
            string WPLatDeg = Math.Abs(latLon.Lat.Degrees).ToString();
            // Minutes are zero-padded to two digits with five decimals and use the invariant
            // culture, so a decimal comma from the local culture never splits the comma-separated
            // line.
            string WPLatMin = latLon.Lat.DecimalMinutes.ToString("00.00000", CultureInfo.InvariantCulture);

            string WPHemisEW = latLon.Lon.Hemisphere.ToString().Substring(0, 1);
            string WPLonDeg = Math.Abs(latLon.Lon.Degrees).ToString();
            string WPLonMin = latLon.Lon.DecimalMinutes.ToString("00.00000", CultureInfo.InvariantCulture);

            // A waypoint without a valid radius still gets a numeric turn radius of zero, keeping
            // the column count fixed.
            string WPTurnRad = node.Radius.IsValid ? node.Radius.Metres.ToString("0.000", CultureInfo.InvariantCulture) : "0.000";

            // The three fixed values fill the leg type, heading and speed columns named in the
            // header, so the field order here must match the WPFormat line.
            string output = string.Format("WP,{0},{1},{2},{3},{4},{5},{6},000.00,000.00,0.00,{7}", index, WPHemisNS, WPLatDeg, WPLatMin, WPHemisEW, WPLonDeg, WPLonMin, WPTurnRad);

            return output;
        }

        /// <summary>
        /// Returns the header for the Kongsberg AutoTrack format
        /// </summary>
        /// <param name="route">Route</param>
        /// <param name="nodes">List of export nodes</param>
        /// <returns>Header</returns>
        public string FormatHeader(IRoute route, IList<ExportNode> nodes)
        {
            StringBuilder sb = new StringBuilder();

            DateTime utcTime = Common.Time.TimeController.UtcNow;

            sb.AppendFormat("CreateDate (UTC), {0} {1}", utcTime.ToLongDateString(), utcTime.ToString("HH:mm:ss"));
            sb.AppendLine();
            sb.AppendLine("Version,4");
            // An empty or null track name falls back to a default so the header field is never
            // blank.
            sb.AppendFormat("TrackName,{0}", string.IsNullOrEmpty(TrackName) ? "AutoTrackPipeLine" : TrackName);
            sb.AppendLine();
            // The waypoint count must equal the number of WP lines written, so the same node list
            // has to be passed to the export.
            sb.AppendFormat("NoOfWp,{0}", nodes.Count);
            sb.AppendLine();
            // Spaces are removed from the CRS name, so "WGS 84" is written as "WGS84".
            sb.AppendFormat("Datum,{0}", outputCrs.CrsName.Replace(" ", string.Empty));
            sb.AppendLine();
            sb.Append("WPFormat,WPId,WPHemisNS,WPLatDeg,WPLatMin,WPHemisEW,WPLonDeg,WPLonMin,WPLegType,WPHead,WPSpeed,WPTurnRad");

            return sb.ToString();
        }

        /// <summary>
        /// Returns a footer for the Kongsberg AutoTrack format
        /// </summary>
        /// <param name="route"></param>
        /// <returns></returns>
        public string FormatFooter(IRoute route)
        {
            return "END";
        }
    }
}
