using System.Globalization;
using System.Text;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// Converts between decimal degrees and packed sexagesimal forms, as text or as doubles.
    /// </summary>
    public static class SexagesimalFormatter
    {
        #region Constructor
        /// <summary>
        /// Rounding in the parsers uses 10 decimals, which removes binary noise such as
        /// 29.9999999999 seconds.
        /// </summary>
        private static readonly int MaximumPrecisionDigits = 12;
        #endregion

        #region Methods
        /// <summary>
        /// Convert to Sexagesimal DMS from decimal degree.
        /// </summary>
        /// <param name="decimalDegrees">Decimal degree.</param>        
        /// <param name="degreeDigits">Integer positive value, 2 for dd.mmss.ss, 3 for ddd.mmss.ss.</param>
        /// <param name="secondsPrecision">Integer positive value, determines the precision of seconds.ssss.. DMS.  Precision zero returns dms.</param>
        /// <returns>Sexagesimal DMS.</returns>
        public static string ToSexagesimalDMS(this double decimalDegrees, int degreeDigits = 3, int secondsPrecision = 5)
        {
            // Rounding to secondsPrecision is done inside Angle.DecimalDegreesToDDMMSS, which may
            // carry the result into minutes and degrees.
            Angle.DecimalDegreesToDDMMSS(decimalDegrees, secondsPrecision, out int signDegrees, out int degrees, out int minutes, out double seconds);

            StringBuilder sexagesimal = new StringBuilder();

            // The sign is written once in front, because degrees, minutes and seconds come back as
            // non-negative parts.
            if (signDegrees == -1)
            {
                sexagesimal.Append("-");
            }

            // A degreeDigits value other than 2 or 3 gives degrees with no zero padding.
            switch (degreeDigits)
            {
                case 2:
                    sexagesimal.Append(degrees.ToString("00"));
                    break;
                case 3:
                    sexagesimal.Append(degrees.ToString("000"));
                    break;
                default:
                    sexagesimal.Append(degrees.ToString());
                    break;
            }

            // The dot sits between degrees and minutes, so 12°34'56.78" with precision 2 becomes
            // "012.345678".
            sexagesimal.Append(".");

            sexagesimal.Append(minutes.ToString("00"));

            // Seconds are scaled to an integer with two whole digits and no dot, so the minutes
            // and seconds run on after the dot. A precision above 9 appends no seconds at all.
            switch (secondsPrecision)
            {
                case 9:
                    // The culture-neutral "0" pattern is used because no decimal separator is
                    // written.
                    sexagesimal.Append((seconds * 1e9).ToString("00000000000"));
                    break;
                case 8:
                    sexagesimal.Append((seconds * 1e8).ToString("0000000000"));
                    break;
                case 7:
                    sexagesimal.Append((seconds * 1e7).ToString("000000000"));
                    break;
                case 6:
                    sexagesimal.Append((seconds * 1e6).ToString("00000000"));
                    break;
                case 5:
                    sexagesimal.Append((seconds * 1e5).ToString("0000000"));
                    break;
                case 4:
                    sexagesimal.Append((seconds * 1e4).ToString("000000"));
                    break;
                case 3:
                    sexagesimal.Append((seconds * 1e3).ToString("00000"));
                    break;
                case 2:
                    sexagesimal.Append((seconds * 1e2).ToString("0000"));
                    break;
                case 1:
                    sexagesimal.Append((seconds * 1e1).ToString("000"));
                    break;
                case 0:
                    sexagesimal.Append(seconds.ToString("00"));
                    break;
            }

            return sexagesimal.ToString();
        }

        public static string ToSexagesimalDMS(this Angle angle, int degreeDigits = 3, int secondsPrecision = 5)
        {
            return ToSexagesimalDMS(angle.DecimalDegrees, degreeDigits, secondsPrecision);
        }

        public static string ToSexagesimalDMS(this Latitude latitude, int degreeDigits = 3, int secondsPrecision = 5)
        {
            return ToSexagesimalDMS(latitude.DecimalDegrees, degreeDigits, secondsPrecision);
        }

        public static string ToSexagesimalDMS(this Longitude longitude, int degreeDigits = 3, int secondsPrecision = 5)
        {
            return ToSexagesimalDMS(longitude.DecimalDegrees, degreeDigits, secondsPrecision);
        }

        /// <summary>
        /// Convert to Sexagesimal DMSs from decimal degree.
        /// </summary>
        /// <param name="decimalDegrees">Decimal degree.</param>
        /// <param name="degreeDigits">Integer positive value, 2 for ddmmss.ss, 3 for dddmmss.ss.</param>
        /// <param name="secondsPrecision">>Integer positive value, determines the precision of seconds.ssss.. DMS.  Precision zero returns dms.</param>
        /// <returns>Sexagesimal DMSs.</returns>
        private static string ToSexagesimalDMSs(this double decimalDegrees, int degreeDigits = 3, int secondsPrecision = 5)
        {
            // This is the same split as in ToSexagesimalDMS, but it gives a dotless
            // "dddmmss.sssss" form.
            Angle.DecimalDegreesToDDMMSS(decimalDegrees, secondsPrecision, out int signDegrees, out int degrees, out int minutes, out double seconds);

            StringBuilder sexagesimal = new StringBuilder();

            if (signDegrees == -1)
            {
                sexagesimal.Append("-");
            }

            switch (degreeDigits)
            {
                case 2:
                    sexagesimal.Append(degrees.ToString("00"));
                    break;
                case 3:
                    sexagesimal.Append(degrees.ToString("000"));
                    break;
                default:
                    sexagesimal.Append(degrees.ToString());
                    break;
            }

            // There is no dot after the degrees, so the result is the DMS value times 10000.
            sexagesimal.Append(minutes.ToString("00"));

            switch (secondsPrecision)
            {
                case 9:
                    // The invariant culture fixes the seconds separator as '.', whatever the
                    // current culture.
                    sexagesimal.Append(seconds.ToString("00.000000000", CultureInfo.InvariantCulture));
                    break;
                case 8:
                    sexagesimal.Append(seconds.ToString("00.00000000", CultureInfo.InvariantCulture));
                    break;
                case 7:
                    sexagesimal.Append(seconds.ToString("00.0000000", CultureInfo.InvariantCulture));
                    break;
                case 6:
                    sexagesimal.Append(seconds.ToString("00.000000", CultureInfo.InvariantCulture));
                    break;
                case 5:
                    sexagesimal.Append(seconds.ToString("00.00000", CultureInfo.InvariantCulture));
                    break;
                case 4:
                    sexagesimal.Append(seconds.ToString("00.0000", CultureInfo.InvariantCulture));
                    break;
                case 3:
                    sexagesimal.Append(seconds.ToString("00.000", CultureInfo.InvariantCulture));
                    break;
                case 2:
                    sexagesimal.Append(seconds.ToString("00.00", CultureInfo.InvariantCulture));
                    break;
                case 1:
                    sexagesimal.Append(seconds.ToString("00.0", CultureInfo.InvariantCulture));
                    break;
                case 0:
                    sexagesimal.Append(seconds.ToString("00", CultureInfo.InvariantCulture));
                    break;
            }

            return sexagesimal.ToString();
        }

        public static string ToSexagesimalDMSs(this Angle angle, int degreeDigits = 3, int secondsPrecision = 5)
        {
            return ToSexagesimalDMSs(angle.DecimalDegrees, degreeDigits, secondsPrecision);
        }

        public static string ToSexagesimalDMSs(this Latitude latitude, int degreeDigits = 3, int secondsPrecision = 5)
        {
            return ToSexagesimalDMSs(latitude.DecimalDegrees, degreeDigits, secondsPrecision);
        }

        public static string ToSexagesimalDMSs(this Longitude longitude, int degreeDigits = 3, int secondsPrecision = 5)
        {
            return ToSexagesimalDMSs(longitude.DecimalDegrees, degreeDigits, secondsPrecision);
        }

        /// <summary>
        /// Convert to Sexagesimal from decimal degree.
        /// </summary>
        /// <param name="decimalDegrees">Decimal degree.</param>
        /// <param name="degreeDigits">Integer positive value, 2 for dd.mmmmm, 3 for ddd.mmmmm.</param>        
        /// <param name="minutesPrecision">Integer positive value, determines the precision of minute's decimal value.dddddddddd.  Precision zero returns dm.</param>
        /// <returns>Sexagesimal DM.</returns>
        public static string ToSexagesimalDM(this double decimalDegrees, int degreeDigits = 3, int minutesPrecision = 5)
        {
            // minutes holds whole and fractional minutes, already rounded to minutesPrecision.
            Angle.DecimalDegreesToDDMM(decimalDegrees, minutesPrecision, out int signDegrees, out int degrees, out double minutes);

            StringBuilder sexagesimal = new StringBuilder();

            if (signDegrees == -1)
            {
                sexagesimal.Append("-");
            }

            switch (degreeDigits)
            {
                case 2:
                    sexagesimal.Append(degrees.ToString("00"));
                    break;
                case 3:
                    sexagesimal.Append(degrees.ToString("000"));
                    break;
                default:
                    sexagesimal.Append(degrees.ToString());
                    break;
            }

            sexagesimal.Append(".");

            // Minutes are scaled to an integer with two whole digits, so 12°34.5' with precision 1
            // becomes "012.345". A precision above 10 appends nothing.
            switch (minutesPrecision)
            {
                case 10:
                    sexagesimal.Append((minutes * 1e10).ToString("000000000000"));
                    break;
                case 9:
                    sexagesimal.Append((minutes * 1e9).ToString("00000000000"));
                    break;
                case 8:
                    sexagesimal.Append((minutes * 1e8).ToString("0000000000"));
                    break;
                case 7:
                    sexagesimal.Append((minutes * 1e7).ToString("000000000"));
                    break;
                case 6:
                    sexagesimal.Append((minutes * 1e6).ToString("00000000"));
                    break;
                case 5:
                    sexagesimal.Append((minutes * 1e5).ToString("0000000"));
                    break;
                case 4:
                    sexagesimal.Append((minutes * 1e4).ToString("000000"));
                    break;
                case 3:
                    sexagesimal.Append((minutes * 1e3).ToString("00000"));
                    break;
                case 2:
                    sexagesimal.Append((minutes * 1e2).ToString("0000"));
                    break;
                case 1:
                    sexagesimal.Append((minutes * 1e1).ToString("000"));
                    break;
                case 0:
                    // With precision 0 any fraction is rounded away and only two minute digits are
                    // written.
                    sexagesimal.Append(minutes.ToString("00"));
                    break;
            }

            return sexagesimal.ToString();
        }

        public static string ToSexagesimalDM(this Angle angle, int degreeDigits = 3, int minutesPrecision = 5)
        {
            return ToSexagesimalDM(angle.DecimalDegrees, degreeDigits, minutesPrecision);
        }

        public static string ToSexagesimalDM(this Latitude latitude, int degreeDigits = 3, int minutesPrecision = 5)
        {
            return ToSexagesimalDM(latitude.DecimalDegrees, degreeDigits, minutesPrecision);
        }

        public static string ToSexagesimalDM(this Longitude longitude, int degreeDigits = 3, int minutesPrecision = 5)
        {
            return ToSexagesimalDM(longitude.DecimalDegrees, degreeDigits, minutesPrecision);
        }

        /// <summary>
        /// Convert to decimal degree from Sexagesimal DMS as double.
        /// </summary>
        /// <param name="dms">Sexagesimal DMS as double.
        /// d + m / 100 + s / 10000 (dd.mmss.ss)
        /// or
        /// Sexagesimal DMS read as string is directly cast to double.</param>        
        /// <returns>Decimal degrees.</returns>
        private static double FromSexagesimalDMS(double dms)
        {
            // The sign is taken off first so that truncation works on the magnitude; otherwise
            // negative parts would round toward zero in the wrong way.
            var minus = dms < 0.0;

            dms = System.Math.Abs(dms);

            var d = (int)System.Math.Truncate(dms);

            // This reads the two digits after the dot as minutes: 12.3456 gives m = 34.
            int m = (int)System.Math.Truncate(dms * 100.0) - ((d * 100));

            // This reads the remaining digits as seconds: 12.345678 gives s = 56.78. Rounding
            // keeps float error from pushing s to 99.999... or below a whole value.
            double s = System.Math.Round((dms * 10000.0) - (d * 10000) - (m * 100), MaximumPrecisionDigits - 2);
            // This carries seconds of 100 or more, which rounding can produce, into the minutes.
            if (s >= 100)
            {
                m++;
                s -= 100;
            }

            // Example: 12.345678 gives 12 + 34/60 + 56.78/3600, about 12.582439.
            var decimalDegree = d + ((double)m / 60) + (s / 3600);

            if (minus)
            {
                decimalDegree *= -1;
            }

            return decimalDegree;
        }

        /// <summary>
        /// Convert to Angle from sexagesimal DMS.
        /// </summary>
        /// <param name="dms">Sexagesimal DMS as double.
        /// d + m / 100 + s / 10000 (dd.mmss.ss)
        /// or
        /// Sexagesimal DMS read as string is directly cast to double.</param>
        /// <returns>Angle.</returns>
        public static Angle AngleFromSexagesimalDMS(this double dms)
        {
            var angle = new Angle(FromSexagesimalDMS(dms), AngleUnit.DEG);
            return angle;
        }

        /// <summary>
        /// Convert to Latitude from sexagesimal DMS.
        /// </summary>
        /// <param name="dms">Sexagesimal DMS as double.
        /// d + m / 100 + s / 10000 (dd.mmss.ss)
        /// or
        /// Sexagesimal DMS read as string is directly cast to double.</param>
        /// <returns>Latitude.</returns>
        public static Latitude LatitudeFromSexagesimalDMS(this double dms)
        {
            var latitude = new Latitude(FromSexagesimalDMS(dms));
            return latitude;
        }

        /// <summary>
        /// Convert to Longitude from sexagesimal DMS.
        /// </summary>
        /// <param name="dms">Sexagesimal DMS as double.
        /// d + m / 100 + s / 10000 (dd.mmss.ss)
        /// or
        /// Sexagesimal DMS read as string is directly cast to double.</param>
        /// <returns>Longitude.</returns>
        public static Longitude LongitudeFromSexagesimalDMS(this double dms)
        {
            var longitude = new Longitude(FromSexagesimalDMS(dms));
            return longitude;
        }

        /// <summary>
        /// Dotless DMSs input (dddmmss.ss) is shifted four places to reuse the dotted parser:
        /// 123456.78 becomes 12.345678.
        /// </summary>
        public static Angle AngleFromSexagesimalDMSs(this double dms)
        {
            return AngleFromSexagesimalDMS(dms / 10000.0);
        }

        public static Latitude LatitudeFromSexagesimalDMSs(this double dms)
        {
            return LatitudeFromSexagesimalDMS(dms / 10000.0);
        }

        public static Longitude LongitudeFromSexagesimalDMSs(this double dms)
        {
            return LongitudeFromSexagesimalDMS(dms / 10000.0);
        }

        /// <summary>
        /// Convert to Decimal Dgree from Sexagesimal DM.
        /// </summary>
        /// <param name="dm">Sexagesimal DM.
        /// d + m.mmmmm / 100 (dd.mmmmm or ddd.mmmmm)</param>
        /// <returns>Decimal degree.</returns>
        private static double FromSexagesimalDM(double dm)
        {
            var minus = dm < 0.0;

            dm = System.Math.Abs(dm);

            var d = (int)System.Math.Truncate(dm);

            // The two digits after the dot and any further digits are read as decimal minutes:
            // 12.345 gives m = 34.5.
            var m = System.Math.Round((dm - d) * 100.0, MaximumPrecisionDigits - 2);
            // This carries the overflow into degrees when rounding reaches a full 100.
            if (m >= 100)
            {
                d++;
                m -= 100;
            }

            // Example: 12.345 gives 12 + 34.5/60 = 12.575.
            var decimalDegree = d + (m / 60);

            if (minus)
            {
                decimalDegree *= -1;
            }

            return decimalDegree;
        }

        /// <summary>
        /// Convert to Angle from sexagesimal DM.
        /// </summary>
        /// <param name="dm">Sexagesimal DM.
        /// d + m.mmmmm / 100 (dd.mmmmm or ddd.mmmmm).</param>
        /// <returns>Angle.</returns>
        public static Angle AngleFromSexagesimalDM(this double dm)
        {
            var angle = new Angle(FromSexagesimalDM(dm), AngleUnit.DEG);
            return angle;
        }

        /// <summary>
        /// Convert to Latitude from sexagesimal DM.
        /// </summary>
        /// <param name="dm">Sexagesimal DM.
        /// d + m.mmmmm / 100 (dd.mmmmm or ddd.mmmmm).</param>
        /// <returns>Latitude.</returns>
        public static Latitude LatitudeFromSexagesimalDM(this double dm)
        {
            var latitude = new Latitude(FromSexagesimalDM(dm));
            return latitude;
        }

        /// <summary>
        /// Convert to Longitude from sexagesimal DM.
        /// </summary>
        /// <param name="dm">Sexagesimal DM.
        /// d + m.mmmmm / 100 (dd.mmmmm or ddd.mmmmm).</param>
        /// <returns>Longitude.</returns>
        public static Longitude LongitudeFromSexagesimalDM(this double dm)
        {
            var longitude = new Longitude(FromSexagesimalDM(dm));
            return longitude;
        }
        #endregion
    }
}
