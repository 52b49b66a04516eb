/*
 * Holds one PKMSRSV sentence: a timestamped position report with latitude, longitude, heading,
 * course, speed, a state code and free optional text. Create(systemTime, fields) parses a split
 * sentence through ExtractFields. The typed Create derives the system time from posixTime and
 * fixes Class to "H" and RsvState to "A". MessageUtc is a stored property that both paths set
 * alongside PosixTime; it is not derived when read.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSRSV : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// The array needs at least 13 entries (see CheckLength). PosixTime, Latitude and Longitude
        /// use double.Parse, so if any of them is blank or malformed the call throws
        /// FormatException.
        /// </summary>
        public static PKMSRSV Create(TimeSpan systemTime, string[] fields)
        {
            var message = new PKMSRSV(systemTime);
            message.ExtractFields(fields);
            return message;
        }

        public static PKMSRSV Create(int id,
                                     double posixTime,
                                     Latitude latitude,
                                     Longitude longitude,
                                     Angle heading,
                                     Angle course,
                                     Speed speed,
                                     string optionalInfo)
        {
            var messageUtc = posixTime.FromUnixTime();
            var timeSpan = messageUtc.SystemFromUtc();
            var message = new PKMSRSV(timeSpan)
            {
                PosixTime = posixTime,
                MessageUtc = messageUtc,
                Class = "H",
                Id = id,
                RsvState = "A",
                Latitude = latitude,
                Longitude = longitude,
                Heading = heading,
                Course = course,
                Speed = speed,
                OptionInformation = optionalInfo
            };
            return message;
        }

        private PKMSRSV(TimeSpan systemTime) : base(systemTime)
        {
        }

        private void ExtractFields(string[] fields)
        {
            // MessageUtc has to be set right after PosixTime, because it is a stored copy and
            // nothing else refreshes it.
            PosixTime = double.Parse(fields[(int)MessageFields.PosixTime], CultureInfo.InvariantCulture);
            MessageUtc = PosixTime.FromUnixTime();
            Class = fields[(int)MessageFields.Class];
            Id = ParseInt(fields[(int)MessageFields.Id]);
            RsvState = fields[(int)MessageFields.RsvState];

            // Latitude is read unsigned and negated when the hemisphere field is exactly "S", so
            // "12.5" with "S" gives -12.5 degrees. Any other hemisphere text, including "s" or
            // blank, leaves it positive. Longitude follows the same rule with "W".
            Latitude = Latitude.FromDegrees(double.Parse(fields[(int)MessageFields.Latitude], CultureInfo.InvariantCulture));
            if (fields[(int)MessageFields.NSHemisphere] == "S") Latitude *= -1;

            Longitude = Longitude.FromDegrees(double.Parse(fields[(int)MessageFields.Longitude], CultureInfo.InvariantCulture));
            if (fields[(int)MessageFields.EWHemisphere] == "W") Longitude *= -1;

            Heading = ParseAngle(fields[(int)MessageFields.Heading]);
            Course = ParseAngle(fields[(int)MessageFields.Course]);
            Speed = ParseSpeed(fields[(int)MessageFields.Speed]);
            OptionInformation = fields[(int)MessageFields.OptionalInformation];
        }

        /// <summary>
        /// Blank or unparsable text gives defaultValue, which is 0 unless the caller passes another
        /// value, so a missing Id reads as 0.
        /// </summary>
        private static int ParseInt(string value, int defaultValue = 0)
        {
            int integer;  // out parameter from TryParse
            if (value.Length > 0 && int.TryParse(value, out integer))
            {
                return integer;
            }
            else
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Parses in the invariant culture, allowing an exponent and thousands separators. Blank or
        /// unparsable text gives Angle.Invalid instead of throwing, so heading and course are
        /// optional.
        /// </summary>
        private static Angle ParseAngle(string value)
        {
            double reading;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out reading))
            {
                return Angle.FromDegrees(reading);
            }
            else
            {
                return Angle.Invalid;
            }
        }

        /// <summary>
        /// Follows the same rule in metres per second, falling back to Speed.Invalid.
        /// </summary>
        private static Speed ParseSpeed(string value)
        {
            double reading;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out reading))
            {
                return Speed.FromMetersPerSecond(reading);
            }
            else
            {
                return Speed.Invalid;
            }
        }

        /// <summary>
        /// Positions after the comma split, with Header at index 0. OptionalInformation at index 12
        /// is the last entry read, and MessageLength, 13, is the count CheckLength tests.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            RsvState,
            Latitude,
            NSHemisphere,
            Longitude,
            EWHemisphere,
            Heading,
            Course,
            Speed,
            OptionalInformation,
            MessageLength // 13
        }
        public double PosixTime { get; private set; }

        public DateTime MessageUtc { get; private set; }

        public string Class { get; private set; }

        public int Id { get; private set; }

        public string RsvState { get; private set; }

        public Latitude Latitude { get; private set; }

        public Longitude Longitude { get; private set; }

        public Angle Heading { get; private set; }

        public Angle Course { get; private set; }

        public Speed Speed { get; private set; }

        public string OptionInformation { get; private set; }

        public override DataSentenceViewModel ViewModel => new PKMSRSVViewModel(this);

        /// <summary>
        /// ExtractFields throws IndexOutOfRangeException on an array that fails this check.
        /// </summary>
        public static bool CheckLength(string[] fields)
        {
            return fields.Length >= 13;
        }
    }
}
