/*
 * Holds one PKMSTGT sentence describing a target: its number, name, position and depth, when it
 * was acquired, when the message was sent, a status string and optional text. Create(systemTime,
 * fields) parses a split sentence, while the typed Create derives the system time from the
 * transmission time. The sentence has no class or id positions, and latitude and longitude arrive
 * already signed, with no separate hemisphere fields. MessageUtc follows the transmission time,
 * and TargetAquisitionUtc exposes the acquisition time separately.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSTGT : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// ExtractFields reads indices up to 9 (OptionalInformation), so the array needs at least
        /// 10 entries. Both time fields use double.Parse and throw FormatException when blank or
        /// malformed.
        /// </summary>
        public static PKMSTGT Create(TimeSpan systemTime, string[] fields)
        {
            var message = new PKMSTGT(systemTime);
            message.ExtractFields(fields);
            return message;
        }

        /// <summary>
        /// The system time is derived from transmissionTime, not acquistionTime, so the message is
        /// placed in time by when it was sent.
        /// </summary>
        public static PKMSTGT Create(int id,
                                     double transmissionTime,
                                     double acquistionTime,
                                     int targetNumber,
                                     Latitude latitude,
                                     Longitude longitude,
                                     Length depthOfTarget,
                                     string targetName,
                                     string messageStatus,
                                     string optionalInfo)
        {
            var messageUtc = transmissionTime.FromUnixTime();
            var timeSpan = messageUtc.SystemFromUtc();
            var message = new PKMSTGT(timeSpan)
            {
                MessageTransmissionPosixTime = transmissionTime,
                TargetAquisitionPosixTime = acquistionTime,
                TargetNumber = targetNumber,
                Latitude = latitude,
                Longitude = longitude,
                DepthOfTarget = depthOfTarget,
                TargetName = targetName,
                MessageStatus = messageStatus,
                OptionInformation = optionalInfo
            };
            return message;
        }

        private PKMSTGT(TimeSpan systemTime) : base(systemTime)
        {
        }

        private void ExtractFields(string[] fields)
        {
            MessageTransmissionPosixTime = double.Parse(fields[(int)MessageFields.MessageTransmissionTime], CultureInfo.InvariantCulture);
            TargetAquisitionPosixTime = double.Parse(fields[(int)MessageFields.TargetAquisitionTime], CultureInfo.InvariantCulture);
            // A blank target number falls back to 0, and blank position and depth fall back to
            // their Invalid values, so only the two times are required.
            TargetNumber = ParseInt(fields[(int)MessageFields.TargetNumber]);
            Latitude = ParseLatitude(fields[(int)MessageFields.Latitude]);
            Longitude = ParseLongitude(fields[(int)MessageFields.Longitude]);
            DepthOfTarget = ParseLength(fields[(int)MessageFields.DepthOfTarget]);
            TargetName = fields[(int)MessageFields.TargetName];
            MessageStatus = fields[(int)MessageFields.MessageStatus];
            OptionInformation = fields[(int)MessageFields.OptionalInformation];
        }

        /// <summary>
        /// Blank or unparsable text gives defaultValue, which is 0 at every call site here.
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
        /// Reads metres in the invariant culture, allowing an exponent and thousands separators;
        /// "1,500" gives 1500 m and blank text gives Length.Invalid.
        /// </summary>
        private static Length ParseLength(string value)
        {
            double metres;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out metres))
            {
                return Length.FromMetres(metres);
            }
            else
            {
                return Length.Invalid;
            }
        }

        /// <summary>
        /// Degrees keep the sign they arrive with, so "-33.8" gives a southern latitude. Blank or
        /// unparsable text gives Latitude.Invalid.
        /// </summary>
        private static Latitude ParseLatitude(string value)
        {
            double degrees;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out degrees))
            {
                return Latitude.FromDegrees(degrees);
            }
            else
            {
                return Latitude.Invalid;
            }
        }

        /// <summary>
        /// Works like ParseLatitude: a negative value is west, and blank text gives
        /// Longitude.Invalid.
        /// </summary>
        private static Longitude ParseLongitude(string value)
        {
            double degrees;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out degrees))
            {
                return Longitude.FromDegrees(degrees);
            }
            else
            {
                return Longitude.Invalid;
            }
        }

        /// <summary>
        /// Positions after the comma split, with Header at index 0; unlike the other sentence enums
        /// here, there is no trailing count entry.
        /// </summary>
        private enum MessageFields
        {
            Header,
            MessageTransmissionTime,
            TargetAquisitionTime,
            TargetNumber,
            Latitude,
            Longitude,
            DepthOfTarget,
            TargetName,
            MessageStatus,
            OptionalInformation
        }
        /// <summary>
        /// Not set by the factory or the parser (see Create), so it stays 0.
        /// </summary>
        public int Id { get; private set; }

        public double MessageTransmissionPosixTime { get; private set; }
        /// <summary>
        /// Both UTC properties are recomputed from their stored POSIX seconds on every read, so
        /// they always match those values.
        /// </summary>
        public DateTime MessageUtc => MessageTransmissionPosixTime.FromUnixTime();

        public double TargetAquisitionPosixTime { get; private set; }
        public DateTime TargetAquisitionUtc => TargetAquisitionPosixTime.FromUnixTime();

        public int TargetNumber { get; private set; }

        public Latitude Latitude { get; private set; }

        public Longitude Longitude { get; private set; }

        public Length DepthOfTarget { get; private set; }

        public string TargetName { get; private set; }

        public string MessageStatus { get; private set; }

        public string OptionInformation { get; private set; }
        public override DataSentenceViewModel ViewModel => new PKMSTGTViewModel(this);
    }
}
