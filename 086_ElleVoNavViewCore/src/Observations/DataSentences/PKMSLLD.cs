/*
 * Represents a position-and-depth sentence split into comma fields, whose indexes are given by the
 * private MessageFields enum. An instance is built either from received fields through
 * Create(systemTime, fields), which calls ExtractFields, or from values through the second Create,
 * which derives the system time from the POSIX time. Values are exposed through read-only
 * properties and turned into working-CRS position, elevation and measurement-source observations
 * stamped with ActualSystemTime.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSLLD : NmeaSentence, IMessageUtc
    {
        #region MeasurementSource Codes

        /// <summary>
        /// These code strings for the MeasurementSource field are exposed for callers; nothing in
        /// this class compares against them.
        /// </summary>
        public static string PauseMeasurementSource
        {
            get { return "P"; }
        }

        public static string TopsitePredicted
        {
            get { return "TP"; }
        }

        public static string SubseaRawGPS
        {
            get { return "SG"; }
        }

        public static string SubseaINS
        {
            get { return "SI"; }
        }

        public static string TopsideRaw
        {
            get { return "TR"; }
        }

        public static string TopsideFiltered
        {
            get { return "TF"; }
        }

        #endregion

        #region Factory Methods

        /// <summary>
        /// Create does not check the field count, so callers must test CheckLength first; a shorter
        /// array makes ExtractFields throw IndexOutOfRangeException.
        /// </summary>
        public static PKMSLLD Create(TimeSpan systemTime, string[] fields)
        {
            var ychtm = new PKMSLLD(systemTime);
            ychtm.ExtractFields(fields);
            return ychtm;
        }

        public static bool CheckLength(string[] fields)
        {
            // MessageLength is 14, the number of enum members before it, so the fields must reach
            // index 13, which holds MeasurementSource.
            return fields.Length >= (int)MessageFields.MessageLength;
        }

        public static PKMSLLD Create(int id, double posixTime, Latitude latitude, Longitude longitude, Length depth, 
            Length latitudeStdDev, Length longitudeStdDev, Length depthStdDev,
            string depthReference, string measurementSource)
        {
            // The system time passed to the base is derived from the POSIX time, through UTC and
            // TimeController, rather than supplied by the caller.
            var system = TimeController.SystemFromUtc(posixTime.FromUnixTime());
            return new PKMSLLD(system)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                Latitude = latitude,
                LatitudeStdDev = latitudeStdDev,
                Longitude = longitude,
                LongitudeStdDev = longitudeStdDev,
                Depth = depth,
                DepthStdDev = depthStdDev,
                DepthReference = depthReference,
                MeasurementSource = measurementSource
            };
        }

        #endregion

        #region Constructor

        /// <summary>
        /// The constructor is private, so instances come only from the two Create factories.
        /// </summary>
        private PKMSLLD(TimeSpan systemTime)
            : base(systemTime)
        {
        }

        #endregion

        #region Private Methods

        private void ExtractFields(string[] fields)
        {
            // PosixTime, Class and Id are required: double.Parse and int.Parse throw on an empty
            // or non-numeric field, unlike the lenient parsers used for the fields below.
            PosixTime = double.Parse(fields[(int)MessageFields.PosixTime], CultureInfo.InvariantCulture);
            Class = fields[(int)MessageFields.Class];
            Id = int.Parse(fields[(int)MessageFields.Id]);

            // The magnitude arrives unsigned and the hemisphere field supplies the sign, so "12.5"
            // with "S" gives -12.5 degrees.
            Latitude = ParseLatitude(fields[(int)MessageFields.Latitude]);
            if (fields[(int)MessageFields.NSHemisphere] == "S")
                Latitude *= -1.0;
            LatitudeStdDev = ParseLength(fields[(int)MessageFields.LatitudeStdDev]);
            Longitude = ParseLongitude(fields[(int)MessageFields.Longitude]);
            // Likewise "W" negates the longitude; any other hemisphere text, including an empty
            // one, leaves it positive.
            if (fields[(int)MessageFields.EWHemisphere] == "W")
                Longitude *= -1.0;
            LongitudeStdDev = ParseLength(fields[(int)MessageFields.LongitudeStdDev]);
            Depth = ParseLength(fields[(int)MessageFields.Depth]);
            DepthStdDev = ParseLength(fields[(int)MessageFields.DepthStdDev]);
            // DepthReference and MeasurementSource are kept as raw text, empty strings included.
            DepthReference = fields[(int)MessageFields.DepthReference];
            MeasurementSource = fields[(int)MessageFields.MeasurementSource];
        }

        private static Length ParseLength(string value)
        {
            double result;
            // An empty or unparseable field yields Length.Invalid instead of throwing: "0.35"
            // gives 0.35 m, and "" gives Length.Invalid.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result) ? Length.FromMetres(result) : Length.Invalid;
        }

        private static Latitude ParseLatitude(string value)
        {
            double result;
            // This follows the same rule as ParseLength: empty or bad text gives Latitude.Invalid,
            // and valid text is read as degrees.
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result)
                ? Latitude.FromDegrees(result)
                : Latitude.Invalid;
        }

        private static Longitude ParseLongitude(string value)
        {
            double result;
            return value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out result)
                ? Longitude.FromDegrees(result)
                : Longitude.Invalid;
        }

        #endregion

        #region Properties

        public double PosixTime { get; private set; }

        public DateTime MessageUtc
        {
            // FromUnixTime converts the seconds-since-epoch value into the DateTime that
            // IMessageUtc exposes.
            get { return PosixTime.FromUnixTime(); }
        }

        public string Class { get; private set; }

        public int Id { get; private set; }

        public Latitude Latitude { get; private set; }

        public Longitude Longitude { get; private set; }

        public Geographic2D WorkingGeographic2D
        {
            get
            {
                // The fields are taken as WGS84 geographic coordinates. The value is rebuilt and
                // converted to the working CRS through the Geodesy singleton on every read; it is
                // not cached.
                var geographic2DGeodetic = new Geographic2D(Latitude, Longitude, GeodeticConstants.WGS84Geo2DCrsCode);
                return Geodesy.Instance.WGS84.ToWorking(geographic2DGeodetic);
            }
        }

        public Length LatitudeStdDev { get; private set; }

        public Length LongitudeStdDev { get; private set; }

        /// <summary>
        /// Depth (Down Valued)
        /// </summary>
        public Length Depth  { get; private set; }

        /// <summary>
        /// Elevation (Up Valued Depth)
        /// </summary>
        public Length Elevation
        {
            get { return Depth.Inverse(); }
        }

        public Length DepthStdDev { get; private set; }

        public string DepthReference { get; private set; }

        /// <summary>
        /// This is true only for the exact text "C". IsDepthReferenceShip likewise tests for "S",
        /// and any other code matches neither.
        /// </summary>
        public bool IsDepthReferenceCurrentSeaLevel
        {
            get { return DepthReference == "C"; }
        }

        public bool IsDepthReferenceShip
        {
            get { return DepthReference == "S"; }
        }

        public string MeasurementSource { get; private set; }

        public override DataSentenceViewModel ViewModel
        {
            get { return new PKMSLLDViewModel(this); }
        }

        #endregion

        #region Public Methods

        public Geographic2DObservation ToGeographic2DObservation()
        {
            // The observation carries the working-CRS position, not the raw WGS84 latitude and
            // longitude.
            return new Geographic2DObservation(ActualSystemTime, WorkingGeographic2D, LatitudeStdDev, LongitudeStdDev);
        }

        public ElevationObservation ToElevationObservation()
        {
            // This uses the same inverted value as Elevation and carries DepthStdDev unchanged.
            return new ElevationObservation(ActualSystemTime, Depth.Inverse(), DepthStdDev);
        }

        public StringObservation ToMeasurementSourceObservation()
        {
            // A null source, which happens when the value-based Create is given null, becomes an
            // empty string.
            return new StringObservation(ActualSystemTime, MeasurementSource ?? string.Empty);
        }

        #endregion

        #region Message Fields

        /// <summary>
        /// Member order is the field index in the received sentence, with Header at 0. Inserting or
        /// reordering members shifts every parse and changes the CheckLength minimum.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            Latitude,
            NSHemisphere,
            Longitude,
            EWHemisphere,
            Depth,
            DepthReference,
            LatitudeStdDev,
            LongitudeStdDev,
            DepthStdDev,
            MeasurementSource,
            MessageLength
        }

        #endregion
    }
}
