using System;
using System.Collections.Generic;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.IxmebexPSONALL.DataSentences
{
    /// <summary>
    /// One PSONALL position report of a vehicle (or one of its offsets), as this decoder reads it:
    /// $PSONALL,name,offset,hhmmss.sss,easting,northing,depth*hh, with easting and northing in
    /// metres in the configured UTM zone and depth in metres, positive down.
    /// </summary>
    [ObservationTypes(ObservationType.Geographic2D | ObservationType.Elevation)]
    public class IxmebexPSONALLDataSentence : NmeaSentence, IMessageUtc
    {
        public const string MessageId = "$PSONALL";

        private enum Fields
        {
            MessageId,
            Name,
            Offset,
            Time,
            Easting,
            Northing,
            Depth,
            FieldCount
        }

        public static bool IsPSONALLMessage(string message)
        {
            return message != null && message.StartsWith(MessageId + ",");
        }

        /// <summary>
        /// Throws ArgumentException for a message that is not a PSONALL or is short of fields; an
        /// empty or unreadable position or depth is left invalid.
        /// </summary>
        public IxmebexPSONALLDataSentence(TimeSpan systemTime, string message, IProjectedCrs projectedCrs) : base(systemTime)
        {
            var fields = message.Split(',', '*');
            if (!IsPSONALLMessage(message) || fields.Length < (int)Fields.FieldCount)
            {
                throw new ArgumentException("Not a PSONALL message");
            }

            VehicleName = fields[(int)Fields.Name];
            VehicleOffset = fields[(int)Fields.Offset];
            if (fields[(int)Fields.Time].Length > 5)
            {
                UtcTimeOfDay = fields[(int)Fields.Time].ParseTimeOfDay();
            }

            Easting = ParseLength(fields[(int)Fields.Easting]);
            Northing = ParseLength(fields[(int)Fields.Northing]);
            Depth = ParseLength(fields[(int)Fields.Depth]);
            ProjectedCrs = projectedCrs;
        }

        private static Length ParseLength(string value)
        {
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var metres) ? Length.FromMetres(metres) : Length.Invalid;
        }

        public string VehicleName { get; }
        public string VehicleOffset { get; }
        public TimeSpan UtcTimeOfDay { get; }
        public DateTime MessageUtc => TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay);
        public Length Easting { get; }
        public Length Northing { get; }
        public Length Depth { get; }
        public IProjectedCrs ProjectedCrs { get; }

        /// <summary>
        /// The position (when a UTM zone is set and easting and northing are valid) and the
        /// elevation (the negated depth).
        /// </summary>
        public override List<Observation> ToObservations()
        {
            var observations = new List<Observation>();
            if (ProjectedCrs != null && Easting.IsValid && Northing.IsValid)
            {
                var geographic = ProjectedCrs.GridToGeo(new Projected2D(Easting, Northing));
                observations.Add(new Geographic2DObservation(ActualSystemTime, geographic));
            }

            if (Depth.IsValid)
            {
                observations.Add(new ElevationObservation(ActualSystemTime, Depth.Inverse()));
            }

            return observations;
        }
    }
}
