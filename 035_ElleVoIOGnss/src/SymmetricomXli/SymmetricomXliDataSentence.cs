/*
 * Parses one space-separated Symmetricom XLI position reply into bay, WGS84 latitude and
 * longitude, and elevation. It also turns these into observations stamped with ActualSystemTime.
 * Fields are read by position as listed in the Fields enum, and a missing or non-numeric field
 * makes the constructor throw.
 */
using System;
using System.Globalization;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Gnss.SymmetricomXli
{
    internal class SymmetricomXliDataSentence : DataSentence
    {
        public SymmetricomXliDataSentence(TimeSpan systemTime,
                                          string   message,
                                          byte[]   data) : base(systemTime, data)
        {
            // Splitting on single spaces keeps empty entries, so a doubled space would shift every
            // later field index.
            var msgFields = message.Split(' ');
            SystemTime = systemTime;
            Bay = msgFields[(int) Fields.Bay];
            // Only a leading 'N' gives a positive latitude, and any other letter makes it
            // negative; likewise only 'E' gives a positive longitude.
            var latHemisphere = msgFields[(int) Fields.HemisphereLat].First() == 'N' ? 1.0 : -1.0;
            // Splitting on d, ' and " yields degrees, minutes and seconds. For 37d25'30.0" with N
            // the result is 37 + 25/60 + 30/3600 = 37.425 degrees, and with S it is -37.425.
            var latItems  = msgFields[(int) Fields.Lat].Split("d'\"".ToCharArray());
            var latDegrees= double.Parse(latItems[0], CultureInfo.InvariantCulture);
            var latMinutes= double.Parse(latItems[1], CultureInfo.InvariantCulture);
            var latSeconds = double.Parse(latItems[2], CultureInfo.InvariantCulture);
            LatitudeWgs84 = Latitude.FromDegrees(latHemisphere * (latDegrees + latMinutes / 60.0 + latSeconds / 3600.0));
            var lonHemisphere = msgFields[(int) Fields.HemisphereLon].First() == 'E' ? 1.0 : -1.0;
            var lonItems  = msgFields[(int) Fields.Lon].Split("d'\"".ToCharArray());
            var lonDegrees= double.Parse(lonItems[0], CultureInfo.InvariantCulture);
            var lonMinutes= double.Parse(lonItems[1], CultureInfo.InvariantCulture);
            var lonSeconds= double.Parse(lonItems[2], CultureInfo.InvariantCulture);
            LongitudeWgs84 = Longitude.FromDegrees(lonHemisphere * (lonDegrees + lonMinutes / 60.0 + lonSeconds / 3600.0));

            Elevation = Length.FromMetres(msgFields[(int) Fields.Elevation].ExtractNumber());
        }

        /// <summary>
        /// Positions of the fields in the split reply; the enum values are used directly as array
        /// indexes, so their order must match the message.
        /// </summary>
        enum Fields
        {
            MessageType,
            Bay,
            HemisphereLat,
            Lat,
            HemisphereLon,
            Lon,
            Elevation,
        }

        public string Bay { get; }
        public Latitude LatitudeWgs84 { get; }
        public Longitude LongitudeWgs84 { get; }
        /// <summary>
        /// Built fresh on each read from the stored latitude and longitude; Geo2DWorking converts
        /// that value to the working system on each read.
        /// </summary>
        public Geographic2D Geo2DWgs84 => new Geographic2D(LatitudeWgs84, LongitudeWgs84, Geodetics.Geodesy.Instance.WGS84.CrsCode);
        public Geographic2D Geo2DWorking => Geodetics.Geodesy.Instance.WGS84.ToWorking(Geo2DWgs84);
        public Length Elevation { get; }

        public StringObservation CreateBayObs() => new StringObservation(ActualSystemTime, Bay);
        public ElevationObservation CreateEllipsoidalHeightObs() => new ElevationObservation(ActualSystemTime, Elevation);
    }
}
