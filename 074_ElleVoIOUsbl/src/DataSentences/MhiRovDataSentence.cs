/*
 * Parses a comma-split line carrying a hydrophone position, an ROV target and a third GPS target
 * into one sentence. Helpers supplies extension methods that read a field of the split array by
 * its MhiFields index, parse numbers with the invariant culture, build lengths, angles and
 * hemisphere-signed degree-minute positions, and map integer codes to status enums. The
 * MhiRovDataSentence constructor uses them in one pass with no error handling, so a missing or
 * unparsable field throws out of it. Only the hydrophone offsets, roll and pitch feed UsblData;
 * everything else stays in read-only properties.
 */
using System;
using ElleVo.Common.Units;
using ElleVo.IO.Usbl.Models;
using ElleVo.IO.Usbl.ViewModels;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.IO.Usbl.DataSentences
{
    internal static class Helpers
    {
        /// <summary>
        /// NumberStyles.Any allows signs, grouping, currency symbols and exponents. Text that still
        /// fails to parse throws FormatException.
        /// </summary>
        public static double GetDouble(this string[] split, MhiFields field)
        {
            return double.Parse(split[(int) field], System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// With NumberStyles.Any a zero fraction is accepted, so 3.0 gives 3, while 3.5 throws.
        /// </summary>
        public static int GetInteger(this string[] split, MhiFields field)
        {
            return int.Parse(split[(int) field], System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture);
        }

        public static Length GetLengthMetres(this string[] split, MhiFields field)
        {
            return Length.FromMetres(split.GetDouble(field));
        }

        public static Angle GetAngleDegrees(this string[] split, MhiFields field)
        {
            return Angle.FromDegrees(split.GetDouble(field));
        }

        /// <summary>
        /// Any hemisphere text other than exactly N, including lowercase or blank, counts as south.
        /// For N, 35 and 30.6 the result is 35 + 30.6/60 = 35.51 degrees. The sign applies to the
        /// sum, so minutes never cancel degrees.
        /// </summary>
        public static Latitude GetLatitude(this string[] split, MhiFields hemisphere, MhiFields deg, MhiFields minutes)
        {
            var n = split[(int) hemisphere] == "N" ? 1.0 : -1.0;
            var d = split.GetDouble(deg);
            var m = split.GetDouble(minutes);
            return Latitude.FromDegrees((d + m / 60.0) * n);
        }

        /// <summary>
        /// Same as GetLatitude, with E as the only positive hemisphere: W, 139 and 45 give -(139 +
        /// 0.75) = -139.75.
        /// </summary>
        public static Longitude GetLongitude(this string[] split, MhiFields hemisphere, MhiFields deg,
            MhiFields minutes)
        {
            var n = split[(int) hemisphere] == "E" ? 1.0 : -1.0;
            return Longitude.FromDegrees((split.GetDouble(deg) + split.GetDouble(minutes) / 60.0) * n);
        }

        /// <summary>
        /// Only code 1 is recognised; every other code maps to Invalid.
        /// </summary>
        public static OperationalStatus GetOperationalStatus(this int value)
        {
            switch (value)
            {
                case 1:
                    return OperationalStatus.Effectively;
                default:
                    return OperationalStatus.Invalid;
            }
        }

        /// <summary>
        /// Only code 2 is recognised; every other code maps to Invalid.
        /// </summary>
        public static MeasurementSystem GetMeasurementSystem(this int value)
        {
            switch (value)
            {
                case 2:
                    return MeasurementSystem.SSBL;
                default:
                    return MeasurementSystem.Invalid;
            }
        }

        /// <summary>
        /// 1 means Effective and 2 NonDetection; everything else, including 0, is Invalid.
        /// </summary>
        public static Status GetStatus(this int value)
        {
            switch (value)
            {
                case 2:
                    return Status.NonDetection;
                case 1:
                    return Status.Effective;
                default:
                    return Status.Invalid;
            }
        }

        /// <summary>
        /// Codes 2, 7, 8 and 9 are recognised. The ROV target type's name becomes the sentence Id,
        /// so an unknown code yields the Id Invalid.
        /// </summary>
        public static TargetType GetTargetType(this int value)
        {
            switch (value)
            {
                case 2:
                    return TargetType.ROV;
                case 7:
                    return TargetType.Transponder1;
                case 8:
                    return TargetType.Transponder2;
                case 9:
                    return TargetType.Transponder3;
                default:
                    return TargetType.Invalid;
            }
        }
    }

    public class MhiRovDataSentence : UsblDataSentence
    {
        private int _hydrophoneRisingStatus;
        private int _hydrophoneDescentStatus;
        private OperationalStatus _operationalStatus;

        public MhiRovDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            // The three status fields are read before UsblData exists, so a bad status field
            // throws before any other parsing.
            HydrophoneRisingStatus = split.GetInteger(MhiFields.HydrophoneRisingStatus);
            HydrophoneDescentStatus = split.GetInteger(MhiFields.HydrophoneDescentStatus);
            OperationalStatus = split.GetInteger(MhiFields.OperationalStatus).GetOperationalStatus();

            UsblData = new UsblData
            {
                LengthUnit = LengthUnit.Metres
            };

            // Time
            var date = split[5];
            // Date and time come from fixed positions 5 and 6 rather than MhiFields. The date is
            // cut by position: four-digit year, two-digit month from 5 and day from 8 on. The
            // characters at 4 and 7 are skipped whatever they are.
            var year = int.Parse(date.Substring(0, 4));
            var month = int.Parse(date.Substring(5, 2));
            var day = int.Parse(date.Substring(8));

            var time = split[6];
            var hour = int.Parse(time.Substring(0, 2));
            var min = int.Parse(time.Substring(3, 2));
            // Seconds may carry a fraction, which is parsed and then truncated: 12:34:56.78 gives
            // second 56.
            var sec = (int) double.Parse(time.Substring(6), System.Globalization.NumberStyles.Any,
                System.Globalization.CultureInfo.InvariantCulture);

            UtcTime = new DateTime(year, month, day, hour, min, sec, DateTimeKind.Utc);
            // MessageTime keeps the time of day only, while UtcTime carries the full date.
            MessageTime = new TimeSpan(0, hour, min, sec);

            // Position Info
            Latitude = split.GetLatitude(MhiFields.Lat1Hemisphere, MhiFields.Lat1Deg, MhiFields.Lat1Minutes);
            Longitude = split.GetLongitude(MhiFields.Lon1Hemisphere, MhiFields.Lon1Deg, MhiFields.Lon1Minutes);
            X = split.GetLengthMetres(MhiFields.X);
            Y = split.GetLengthMetres(MhiFields.Y);
            Z = split.GetLengthMetres(MhiFields.Z);

            // Only the hydrophone offsets feed UsblData; the GPS3 offsets below stay as
            // properties.
            UsblData.UsblDataX = X.Metres;
            UsblData.UsblDataY = Y.Metres;
            UsblData.UsblDataZ = Z.Metres;

            // Rov Info
            RovStatus = split.GetInteger(MhiFields.RovGps2Status).GetStatus();
            RovTargetType = split.GetInteger(MhiFields.RovGps2TargetType).GetTargetType();
            // Id is the enum name of the ROV target type, for example ROV or Transponder2.
            Id = RovTargetType.ToString();
            RovMeasurementSystemType = split.GetInteger(MhiFields.Gps2MeasurementSystemType).GetMeasurementSystem();
            Rov2Latitude = split.GetLatitude(MhiFields.RovGps2LatHemisphere, MhiFields.RovGps2Lat2Deg, MhiFields.RovGps2Lat2Minutes);
            Rov2Longitude = split.GetLongitude(MhiFields.RovGps2Lon2Hemisphere, MhiFields.RovGps2Lon2Deg, MhiFields.RovGps2Lon2Minutes);
            RovDepth = split.GetLengthMetres(MhiFields.RovDepth);
            RovAzimuth = split.GetAngleDegrees(MhiFields.RovAzimuth);
            RovSlantRange = split.GetLengthMetres(MhiFields.RovSlantRange);
            RovSNR = split.GetDouble(MhiFields.RovSNR);

            // GPS3 Info
            Gps3Status = split.GetInteger(MhiFields.Gps3Status).GetStatus();
            Gps3TargetType = split.GetInteger(MhiFields.Gps3TargetType).GetTargetType();
            Gps3MeasurementSystemType = split.GetInteger(MhiFields.Gps3MeasurementSystemType).GetMeasurementSystem();
            Gps3Latitude = split.GetLatitude(MhiFields.Gps3LatHemisphere, MhiFields.Gps3LatDeg, MhiFields.Gps3LatMinutes);
            Gps3Longitude = split.GetLongitude(MhiFields.Gps3LonHemisphere, MhiFields.Gps3LonDeg, MhiFields.Gps3LonMinutes);
            Gps3SNR = split.GetDouble(MhiFields.Gps3SNR);
            Gps3Depth = split.GetLengthMetres(MhiFields.Gps3Depth);
            Gps3Azimuth = split.GetAngleDegrees(MhiFields.Gps3Azimuth);
            Gps3SlantRange = split.GetLengthMetres(MhiFields.Gps3SlantRange);
            Gps3X = split.GetLengthMetres(MhiFields.Gps3X);
            Gps3Y = split.GetLengthMetres(MhiFields.Gps3Y);
            Gps3Z = split.GetLengthMetres(MhiFields.Gps3Z);

            // Hydrophone Info
            HydroRoll = split.GetAngleDegrees(MhiFields.HydrophoneRoll);
            HydroPitch = split.GetAngleDegrees(MhiFields.HydrophonePitch);
            HydroDepth = split.GetLengthMetres(MhiFields.HydrophoneDepth);
            // Hydrophone pitch and roll are used as vessel motion in UsblData; no heading is set
            // here.
            UsblData.VesselPitch = HydroPitch;
            UsblData.VesselRoll = HydroRoll;

            HydroTemperature = Temperature.FromCelcius(split.GetDouble(MhiFields.HydrophoneWaterTemp));
        }

        #region Hydrophone

        public DateTime UtcTime { get; }

        public Latitude Latitude { get; }

        public Longitude Longitude { get; }

        public Latitude Rov2Latitude { get; }

        public Longitude Rov2Longitude { get; }

        public int HydrophoneRisingStatus
        {
            get => _hydrophoneRisingStatus;
            set => _hydrophoneRisingStatus = value;
        }

        public int HydrophoneDescentStatus
        {
            get => _hydrophoneDescentStatus;
            set => _hydrophoneDescentStatus = value;
        }

        public OperationalStatus OperationalStatus
        {
            get => _operationalStatus;
            set => _operationalStatus = value;
        }

        public Length X { get; }

        public Length Y { get; }

        public Length Z { get; }

        #endregion Hydrophone

        #region ROV Info

        public TargetType RovTargetType { get; }

        public MeasurementSystem RovMeasurementSystemType { get; }

        public Status RovStatus { get; }

        public Length RovDepth { get; }

        public Angle RovAzimuth { get; }

        public Length RovSlantRange { get; }

        public double RovSNR { get; }

        #endregion ROV Info

        #region GPS3 Info

        public Latitude Gps3Latitude { get; }

        public Longitude Gps3Longitude { get; }

        public TargetType Gps3TargetType { get; }
        public MeasurementSystem Gps3MeasurementSystemType { get; }

        public Status Gps3Status { get; }

        public double Gps3SNR { get; }

        public Length Gps3Depth { get; }

        public Angle Gps3Azimuth { get; }

        public Length Gps3SlantRange { get; }

        public Length Gps3X { get; }

        public Length Gps3Y { get; }

        public Length Gps3Z { get; }

        #endregion GPS3 Info

        #region Roll, Pitch and Depth

        public Angle HydroRoll { get; }

        public Angle HydroPitch { get; }

        public Length HydroDepth { get; }

        #endregion Roll, Pitch and Depth

        #region Water temperature

        public Temperature HydroTemperature { get; }

        #endregion Water temperature

        #region "Overrides"

        /// <summary>
        /// A new view model is built on every read.
        /// </summary>
        public override DataSentenceViewModel ViewModel => new MhiRovDataSentenceViewModel(this);

        #endregion "Overrides"
    }
}
