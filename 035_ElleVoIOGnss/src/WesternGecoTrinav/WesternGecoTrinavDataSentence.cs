/*
 * Parses one fixed-width text record of a navigation fix into typed values and turns those values
 * into timestamped observations. The constructor does all the parsing at once from fixed character
 * positions. A short record or a non-numeric field therefore throws from Substring or Parse, and
 * no object is made. The fix time is rebuilt from the GPS week and the seconds into that week, and
 * the position from degrees, decimal minutes and a hemisphere letter. The Create methods then read
 * the stored properties and stamp each observation with ActualSystemTime from the DataSentence
 * base.
 */
using System;
using System.Globalization;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using Area = ElleVo.Common.Units.Area;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Gnss.WesternGecoTrinav
{
    internal class WesternGecoTrinavDataSentence : DataSentence, IMessageUtc
    {
        public WesternGecoTrinavDataSentence(TimeSpan systemTime, string message, byte[] data)
        {
            SystemTime = systemTime;
            Data = data;

            // Fields start at character 1, so character 0 is never read. Each field has a fixed
            // width; the record identifier, for example, is characters 1 and 2.
            RecordIdentifier = Int32.Parse(message.Substring(1, 2));
            FormatVersion = Int32.Parse(message.Substring(3, 2));
            NavPointNumber = Int32.Parse(message.Substring(5, 2));
            SystemNameVersion = message.Substring(7, 10);
            GPSWeek = Int32.Parse(message.Substring(17, 4));
            // Seconds are parsed with the invariant culture so a '.' decimal point reads the same
            // on every machine. The integer fields above use the current culture's parser.
            SecondsInGpsWeek = TimeSpan.FromSeconds(Double.Parse(message.Substring(21, 9), CultureInfo.InvariantCulture));
            AgeOfFix = TimeSpan.FromSeconds(Double.Parse(message.Substring(30, 4), CultureInfo.InvariantCulture));

            // compute utc time from GPS 
            TimeSpan timediff = new DateTime(1999,8,22) - GpsTime.GpsTimeOrigin;
            // The week number counts from the fixed date above, so the offset from
            // GpsTime.GpsTimeOrigin to that date is added first. Example: GPSWeek 10 and 3600 s
            // into the week give timediff + 70 days + 1 hour, which GpsToUtc then converts to UTC.
            var gpsInterval = timediff + TimeSpan.FromDays(7*GPSWeek) + SecondsInGpsWeek;
            MessageUtc = GpsTime.GpsToUtc(gpsInterval.TotalSeconds);

            // Latitude is two degree digits at 35-36; character 37 is skipped, and decimal minutes
            // fill 38-45.
            var latWhole = double.Parse(message.Substring(35, 2), CultureInfo.InvariantCulture);
            var latFrac = double.Parse(message.Substring(38, 8), CultureInfo.InvariantCulture);
            var latSignByte = message[46];
            // Only 'N' gives a positive latitude; any other character, not just 'S', makes it
            // negative. Example: 58, 30.00000 and 'S' give -(58 + 30/60) = -58.5 degrees.
            var latSign = latSignByte == 'N' ? 1d : -1d;
            LatitudeWgs84 = Latitude.FromDegrees(latSign*(latWhole + latFrac / 60));

            var lonWhole = double.Parse(message.Substring(47, 4), CultureInfo.InvariantCulture);
            var lonFrac = double.Parse(message.Substring(52, 8), CultureInfo.InvariantCulture);
            var lonSignByte = message[60];
            // Longitude has four degree characters and the same sign rule: only 'E' is positive,
            // so 3, 15.00000 and 'W' give -3.25 degrees.
            var lonSign = lonSignByte == 'E' ? 1d : -1d;
            LongitudeWgs84 = Longitude.FromDegrees(lonSign*(lonWhole + lonFrac/60));
            
            Height = Length.FromMetres(double.Parse(message.Substring(61, 5), CultureInfo.InvariantCulture));
            Hdop = double.Parse(message.Substring(66, 5), CultureInfo.InvariantCulture);
            Vdop = double.Parse(message.Substring(71, 5), CultureInfo.InvariantCulture);
            UnitVariance = double.Parse(message.Substring(76, 6), CultureInfo.InvariantCulture);
            // Variances and the covariance are held as areas in square metres. The Create methods
            // take square roots of the variances to get standard deviations.
            VarianceLatitude = Area.FromSquareMetres(double.Parse(message.Substring(82, 6), CultureInfo.InvariantCulture));
            CovarianceLatLon = Area.FromSquareMetres(double.Parse(message.Substring(88, 6), CultureInfo.InvariantCulture));
            VarianceLongitude = Area.FromSquareMetres(double.Parse(message.Substring(94, 6), CultureInfo.InvariantCulture));
            VarianceHeight = Area.FromSquareMetres(double.Parse(message.Substring(100, 6), CultureInfo.InvariantCulture));
            ExternalReliability = double.Parse(message.Substring(106, 6), CultureInfo.InvariantCulture);
            // The two-digit code is cast straight to the enum, so a value with no named member
            // still gives a FixStatus without error.
            FixStatus = (WesternGecoFixStatus) int.Parse(message.Substring(112, 2));
            NumberOfSatellites = Int32.Parse(message.Substring(114, 3));
            NumberOfReferenceStations = Int32.Parse(message.Substring(117, 3));

            // The PRN list follows the fixed fields at character 120, three characters per
            // satellite, so its length depends on the count just parsed.
            PrnsOfSatsUsed = new int[NumberOfSatellites];
            for (var ii = 0; ii < NumberOfSatellites; ii++)
            {
                var prnString = message.Substring(120 + ii*3, 3);
                PrnsOfSatsUsed[ii] = int.Parse(prnString);
            }

            IdentsOfRefStations = new int[NumberOfReferenceStations];
            // Reference station idents start right after the PRNs. Example: 4 satellites take
            // characters 120-131, so the first ident is read at 132.
            var offsetIndex = 120 + NumberOfSatellites*3;
            for (var ii = 0; ii < NumberOfReferenceStations; ii++)
            {
                IdentsOfRefStations[ii] = int.Parse(message.Substring(offsetIndex + ii*3, 3));
            }
        }

        public DateTime MessageUtc { get; }
        
        public int RecordIdentifier { get; }
        public int FormatVersion { get; }
        public int NavPointNumber { get; }
        public string SystemNameVersion { get; }
        public int GPSWeek { get; }
        public TimeSpan SecondsInGpsWeek { get; }
        public TimeSpan AgeOfFix { get; }

        public Latitude LatitudeWgs84 { get; }
        public Longitude LongitudeWgs84 { get; }

        /// <summary>
        /// Built anew on each read from the parsed latitude and longitude, tagged with EPSG code
        /// 4326 for WGS84.
        /// </summary>
        public Geographic2D Geo2DWgs84 => new Geographic2D(LatitudeWgs84, LongitudeWgs84, 4326);


        /// <summary>
        /// Converted again on every read through Geodesy.Instance, so nothing is cached and each
        /// call repeats the datum conversion.
        /// </summary>
        public Geographic2D Geo2DWorking => Geodesy.Instance.WGS84.ToWorking(Geo2DWgs84);

        public Length Height { get; }
        public double Hdop { get; }
        public double Vdop { get; }
        public double UnitVariance { get; }
        public Area VarianceLatitude { get; }
        public Area CovarianceLatLon { get; }
        public Area VarianceLongitude { get; }
        public Area VarianceHeight { get; }
        public double ExternalReliability { get; }
        public WesternGecoFixStatus FixStatus { get; }
        public int NumberOfSatellites { get; }
        public int NumberOfReferenceStations { get; }

        public int[] PrnsOfSatsUsed { get; }
        public int[] IdentsOfRefStations { get; }

        /// <summary>
        /// Each Create method wraps one stored value in a new observation timed by the base
        /// ActualSystemTime.
        /// </summary>
        public IntegerObservation CreateRecordIdObs() =>
            new IntegerObservation(ActualSystemTime, RecordIdentifier);

        public IntegerObservation CreateFormatVersionObs() =>
            new IntegerObservation(ActualSystemTime, FormatVersion);

        public IntegerObservation CreateNavPointNumberObs() =>
            new IntegerObservation(ActualSystemTime, NavPointNumber);

        public StringObservation CreateSystemNameObs() => 
            new StringObservation(ActualSystemTime, SystemNameVersion);

        public IntegerObservation CreateGpsWeekObs() =>
            new IntegerObservation(ActualSystemTime, GPSWeek);

        public DoubleObservation CreateGpsSecondsObs() =>
            new DoubleObservation(ActualSystemTime, SecondsInGpsWeek.TotalSeconds);

        public DoubleObservation CreateAgeObs() =>
            new DoubleObservation(ActualSystemTime, AgeOfFix.TotalSeconds);

        /// <summary>
        /// Passes the square roots of the latitude and longitude variances as standard deviations,
        /// and passes the covariance unchanged. It differs from CreateInputGeo2DObs only in using
        /// the working-datum position.
        /// </summary>
        public Geographic2DObservation CreateWorkingGeo2DObs() =>
            new Geographic2DObservation(ActualSystemTime, Geo2DWorking, VarianceLatitude.SquareRoot(),
                VarianceLongitude.SquareRoot(), CovarianceLatLon);

        public Geographic2DObservation CreateInputGeo2DObs() =>
            new Geographic2DObservation(ActualSystemTime, Geo2DWgs84, VarianceLatitude.SquareRoot(),
                VarianceLongitude.SquareRoot(), CovarianceLatLon);

        public ElevationObservation CreateEllipsoidalHeightObs() =>
            new ElevationObservation(ActualSystemTime, Height, VarianceHeight.SquareRoot());

        public DoubleObservation CreateHdopObs() =>
            new DoubleObservation(ActualSystemTime, Hdop);


        public DoubleObservation CreateVdopObs() =>
            new DoubleObservation(ActualSystemTime, Vdop);

        public DoubleObservation CreateUnitVarianceObs() =>
            new DoubleObservation(ActualSystemTime, UnitVariance);

        public DoubleObservation CreateExternalReliabilityObs() =>
            new DoubleObservation(ActualSystemTime, ExternalReliability);

        public IntegerObservation CreateFixStatusObs() =>
            new IntegerObservation(ActualSystemTime, (int)FixStatus);

        public IntegerObservation CreateNumSatsObs() =>
            new IntegerObservation(ActualSystemTime, NumberOfSatellites);

        /// <summary>
        /// PRNs are joined with commas; satellites 5, 12 and 30, for example, give "5,12,30".
        /// </summary>
        public  StringObservation CreatePrnsObs() =>
            new StringObservation(ActualSystemTime, string.Join(",", PrnsOfSatsUsed));

        public  IntegerObservation CreateNumRefsObs()=>
            new IntegerObservation(ActualSystemTime, NumberOfReferenceStations);

        public StringObservation CreateRefIdsObs() =>
            new StringObservation(ActualSystemTime, string.Join(",", IdentsOfRefStations));

        /// <summary>
        /// Latency is not parsed from the record; it comes from the DataSentence base.
        /// </summary>
        public TimeSpanObservation CreateLatencyObs() =>
            new TimeSpanObservation(ActualSystemTime, Latency);

    }
}
