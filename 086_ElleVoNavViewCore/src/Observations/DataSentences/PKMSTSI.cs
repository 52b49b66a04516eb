/*
 * Holds one PKMSTSI status sentence: version and mode text, the ages of data from six sources, the
 * UTM zone and the remaining mission time. Ages and remaining time are nullable so that "no value"
 * stays distinct from a real zero. The parser yields null for a blank field, and the typed Create
 * yields null for a negative TimeSpan. The To…Observation methods for these nullable values return
 * null when there is no value, so callers have to check the result. UtmZone is a plain int that
 * falls back to 0.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Observations.ViewModels;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class PKMSTSI : NmeaSentence, IMessageUtc
    {
        /// <summary>
        /// The array needs at least 14 entries (see CheckLength). PosixTime uses double.Parse and
        /// throws FormatException when blank or malformed; every other field has a fallback.
        /// </summary>
        public static PKMSTSI Create(TimeSpan systemTime, string[] fields)
        {
            var message = new PKMSTSI(systemTime);
            message.ExtractFields(fields);
            return message;
        }

        /// <summary>
        /// A negative age or remaining time is stored as null, so a negative TimeSpan can be passed
        /// to mean "not available"; TimeSpan.Zero is kept as a real zero. The system time is
        /// derived from posixTime, and Class is fixed to "H".
        /// </summary>
        public static PKMSTSI Create(int id,
                                     double posixTime,
                                     string huginOsVersion,
                                     string huginOsMode,
                                     TimeSpan hiPapDataAge,
                                     TimeSpan aclDataAge,
                                     TimeSpan adlDataAge,
                                     TimeSpan rfLinkDataAge,
                                     TimeSpan satelliteLinkDataAge,
                                     TimeSpan serviceLinkDataAge,
                                     int utmZone,
                                     TimeSpan remainingMissionTime)
        {
            var timeSpan = posixTime.FromUnixTime().SystemFromUtc();
            var message = new PKMSTSI(timeSpan)
            {
                PosixTime = posixTime,
                Class = "H",
                Id = id,
                HuginOsVMode = huginOsMode,
                HuginOsVersion = huginOsVersion,
                HiPapDataAge = hiPapDataAge < TimeSpan.Zero ? default(TimeSpan?) : hiPapDataAge,
                AclDataAge = aclDataAge < TimeSpan.Zero ? default(TimeSpan?) : aclDataAge,
                AdlDataAge = adlDataAge < TimeSpan.Zero ? default(TimeSpan?) : adlDataAge,
                RfLinkDataAge = rfLinkDataAge < TimeSpan.Zero ? default(TimeSpan?) : rfLinkDataAge,
                SatelliteLinkDataAge = satelliteLinkDataAge < TimeSpan.Zero ? default(TimeSpan?) : satelliteLinkDataAge,
                ServiceLinkDataAge = serviceLinkDataAge < TimeSpan.Zero ? default(TimeSpan?) : serviceLinkDataAge,
                UtmZone = utmZone,
                RemainingMissionTime = remainingMissionTime < TimeSpan.Zero ? default(TimeSpan?) : remainingMissionTime
            };
            return message;
        }

        private PKMSTSI(TimeSpan systemTime) : base(systemTime)
        {
        }

        private void ExtractFields(string[] fields)
        {
            PosixTime = double.Parse(fields[(int)MessageFields.PosixTime], CultureInfo.InvariantCulture);
            Class = fields[(int)MessageFields.Class];
            Id = ParseInt(fields[(int)MessageFields.Id]);
            HuginOsVersion = fields[(int)MessageFields.HuginOsVersion];
            HuginOsVMode = fields[(int)MessageFields.HuginOsMode];
            // A blank age field becomes null. A parsed negative value such as "-1" is kept as -1
            // s, because only the typed Create maps negatives to null.
            HiPapDataAge = ParseSeconds(fields[(int)MessageFields.HiPapDataAge]);
            AclDataAge = ParseSeconds(fields[(int)MessageFields.AclDataAge]);
            AdlDataAge = ParseSeconds(fields[(int)MessageFields.AdlDataAge]);
            RfLinkDataAge = ParseSeconds(fields[(int)MessageFields.RfLinkDataAge]);
            SatelliteLinkDataAge = ParseSeconds(fields[(int)MessageFields.SatelliteLinkDataAge]);
            ServiceLinkDataAge = ParseSeconds(fields[(int)MessageFields.ServiceLinkDataAge]);
            // A blank or unparsable zone gives 0, which ToUtmZoneObservation passes on as it is.
            UtmZone = ParseInt(fields[(int)MessageFields.UtmZone]);
            RemainingMissionTime = ParseSeconds(fields[(int)MessageFields.RemainingMissionTime]);
        }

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
        /// Reads seconds in the invariant culture, allowing an exponent and thousands separators.
        /// "2.5" gives 2.5 s, and blank or unparsable text gives null rather than zero.
        /// </summary>
        private static TimeSpan? ParseSeconds(string value)
        {
            double seconds;  // out parameter from TryParse
            if (value.Length > 0 && double.TryParse(value, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out seconds))
            {
                return TimeSpan.FromSeconds(seconds);
            }
            else
            {
                return new TimeSpan?();
            }
        }

        /// <summary>
        /// Positions after the comma split, with Header at index 0. RemainingMissionTime at index
        /// 13 is the last entry read, and MessageLength, 14, is the count CheckLength requires.
        /// </summary>
        private enum MessageFields
        {
            Header,
            PosixTime,
            Class,
            Id,
            HuginOsVersion,
            HuginOsMode,
            HiPapDataAge,
            AclDataAge,
            AdlDataAge,
            RfLinkDataAge,
            SatelliteLinkDataAge,
            ServiceLinkDataAge,
            UtmZone,
            RemainingMissionTime,
            MessageLength // 14
        }

        public double PosixTime { get; private set; }

        public DateTime MessageUtc => PosixTime.FromUnixTime();

        public string Class { get; private set; }

        public int Id { get; private set; }

        public string HuginOsVersion { get; private set; }

        public string HuginOsVMode { get; private set; }

        public TimeSpan? HiPapDataAge { get; private set; }

        public TimeSpan? AclDataAge { get; private set; }

        public TimeSpan? AdlDataAge { get; private set; }

        public TimeSpan? RfLinkDataAge { get; private set; }

        public TimeSpan? SatelliteLinkDataAge { get; private set; }

        public TimeSpan? ServiceLinkDataAge { get; private set; }

        public int UtmZone { get; private set; }

        public TimeSpan? RemainingMissionTime { get; private set; }
        public override DataSentenceViewModel ViewModel => new PKMSTSIViewModel(this);

        /// <summary>
        /// Returns null when the age is absent; otherwise it wraps the value with ActualSystemTime.
        /// The other nullable To…Observation methods below follow the same pattern.
        /// </summary>
        public TimeSpanObservation ToHiPapDataAgeObservation()
        {
            if (!HiPapDataAge.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, HiPapDataAge.Value);
        }

        public TimeSpanObservation ToAclDataAgeObservation()
        {
            if (!AclDataAge.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, AclDataAge.Value);
        }

        public TimeSpanObservation ToAdlDataAgeObservation()
        {
            if (!AdlDataAge.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, AdlDataAge.Value);
        }

        public TimeSpanObservation ToRfLinkDataAgeObservation()
        {
            if (!RfLinkDataAge.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, RfLinkDataAge.Value);
        }

        public TimeSpanObservation ToSatelliteLinkDataAgeObservation()
        {
            if (!SatelliteLinkDataAge.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, SatelliteLinkDataAge.Value);
        }

        public TimeSpanObservation ToServiceLinkDataAgeObservation()
        {
            if (!ServiceLinkDataAge.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, ServiceLinkDataAge.Value);
        }

        /// <summary>
        /// Always returns an observation, even when the zone field was blank and UtmZone fell back
        /// to 0.
        /// </summary>
        public IntegerObservation ToUtmZoneObservation()
        {
            return new IntegerObservation(ActualSystemTime, this.UtmZone);
        }

        public TimeSpanObservation ToRemainingMissionTimeObservation()
        {
            if (!RemainingMissionTime.HasValue)
                return null;
            return new TimeSpanObservation(ActualSystemTime, RemainingMissionTime.Value);
        }

        public static bool CheckLength(string[] fields)
        {
            return fields.Length >= 14;
        }
    }
}
