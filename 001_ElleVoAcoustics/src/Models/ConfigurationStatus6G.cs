/*
 * Holds a snapshot of a 6G transceiver's configuration: four timing settings, five integer levels,
 * a CIS channel, several feature flags and an activity time, stamped with a UTC time. ToXElement
 * writes the snapshot as XML, and Create reads that same layout back through the private
 * constructor, turning any parse failure into null. The public constructors build a snapshot from
 * a timestamp alone or copy another snapshot property by property. Equals compares the settings
 * but leaves out the timestamp.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.Models
{
    public class ConfigurationStatus6G : IEquatable<ConfigurationStatus6G>
    {

        public static ConfigurationStatus6G Create(XElement element)
        {
            // A null element gives null rather than an exception, which matches what callers get
            // for malformed input.
            if (element == null)
                return null;

            try
            {
                // The parsing constructor throws on the first child it cannot read, so a partly
                // valid element never yields a half-filled object.
                return new ConfigurationStatus6G(element);
            }
            catch
            {
                // Any exception from parsing ends here. For example, a missing child makes the
                // explicit DateTime, double, int or bool conversion of a null XElement throw
                // ArgumentNullException, and Create then returns null.
                return null;
            }
        }

        /// <summary>
        /// Only the timestamp is set. Every other property keeps its type's default value until it
        /// is assigned.
        /// </summary>
        public ConfigurationStatus6G(DateTime utcTimeStamp)
        {
            UtcTimeStamp = utcTimeStamp;
        }

        /// <summary>
        /// Copies every property, including the private-set UtcTimeStamp, which no other code
        /// outside the constructors can set. A null argument throws NullReferenceException.
        /// </summary>
        public ConfigurationStatus6G(ConfigurationStatus6G other)
        {
            UtcTimeStamp = other.UtcTimeStamp;
            TurnAroundTime = other.TurnAroundTime;
            BlockingDelay = other.BlockingDelay;
            ReceiverWait = other.ReceiverWait;
            TransmitterWait = other.TransmitterWait;
            NavigationPowerLevel = other.NavigationPowerLevel;
            TelemetryStartPowerLevel = other.TelemetryStartPowerLevel;
            TelemetryDataPowerLevel = other.TelemetryDataPowerLevel;
            LinearGain = other.LinearGain;
            DetectionThreshold = other.DetectionThreshold;
            CISChannel = other.CISChannel;
            EnableHPR400Ranging = other.EnableHPR400Ranging;
            EnableCommonInterrogateRanging = other.EnableCommonInterrogateRanging;
            MultiElementSupport = other.MultiElementSupport;
            ResponderMode = other.ResponderMode;
            PulsePositionReplies = other.PulsePositionReplies;
            IsOff = other.IsOff;
            ActivityTime = other.ActivityTime;

        }

        /// <summary>
        /// Reads exactly the element names that ToXElement writes. The child "Off" feeds IsOff, and
        /// the four timings arrive as millisecond numbers.
        /// </summary>
        private ConfigurationStatus6G(XElement element)
        {
            UtcTimeStamp = (DateTime)element.Element("UtcTimeStamp");
            // For example, <TurnAroundTime>12.5</TurnAroundTime> is read as the double 12.5 and
            // passed to TimeSpanFromMilliseconds. ToXElement writes TotalMilliseconds, so the same
            // 12.5 goes back out.
            TurnAroundTime = ((double)element.Element("TurnAroundTime")).TimeSpanFromMilliseconds();
            BlockingDelay = ((double)element.Element("BlockingDelay")).TimeSpanFromMilliseconds();
            ReceiverWait = ((double)element.Element("ReceiverWait")).TimeSpanFromMilliseconds();
            TransmitterWait = ((double)element.Element("TransmitterWait")).TimeSpanFromMilliseconds();
            NavigationPowerLevel = (int)element.Element("NavigationPowerLevel");
            TelemetryStartPowerLevel = (int)element.Element("TelemetryStartPowerLevel");
            TelemetryDataPowerLevel = (int)element.Element("TelemetryDataPowerLevel");
            LinearGain = (int)element.Element("LinearGain");
            DetectionThreshold = (int)element.Element("DetectionThreshold");
            // CIS and ActivityTime go through GetElementValue rather than an explicit cast,
            // because XElement has no built-in conversion to these types.
            CISChannel = element.GetElementValue<CIS>("CISChannel");
            EnableHPR400Ranging = (bool)element.Element("EnableHPR400Ranging");
            EnableCommonInterrogateRanging = (bool)element.Element("EnableCommonInterrogateRanging");
            MultiElementSupport = (bool)element.Element("MultiElementSupport");
            ResponderMode = (bool)element.Element("ResponderMode");
            PulsePositionReplies = (bool)element.Element("PulsePositionReplies");
            IsOff = (bool)element.Element("Off");
            ActivityTime = element.GetElementValue<ActivityTime>("ActivityTime");
        }

        /// <summary>
        /// Each child element's name must stay in step with the private constructor, or Create will
        /// return null for the XML this method produces.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement("UtcTimeStamp", UtcTimeStamp),
                new XElement("TurnAroundTime", TurnAroundTime.TotalMilliseconds),
                new XElement("BlockingDelay", BlockingDelay.TotalMilliseconds),
                new XElement("ReceiverWait", ReceiverWait.TotalMilliseconds),
                new XElement("TransmitterWait", TransmitterWait.TotalMilliseconds),
                new XElement("NavigationPowerLevel", NavigationPowerLevel),
                new XElement("TelemetryStartPowerLevel", TelemetryStartPowerLevel),
                new XElement("TelemetryDataPowerLevel", TelemetryDataPowerLevel),
                new XElement("LinearGain", LinearGain),
                new XElement("DetectionThreshold", DetectionThreshold),
                new XElement("CISChannel", CISChannel),
                new XElement("EnableHPR400Ranging", EnableHPR400Ranging),
                new XElement("EnableCommonInterrogateRanging", EnableCommonInterrogateRanging),
                new XElement("MultiElementSupport", MultiElementSupport),
                new XElement("ResponderMode", ResponderMode),
                new XElement("PulsePositionReplies", PulsePositionReplies),
                new XElement("Off", IsOff),
                new XElement("ActivityTime", ActivityTime)
            );
        }

        /// <summary>
        /// The setter is private, so the timestamp is fixed once a constructor has run, while every
        /// setting below can still be changed.
        /// </summary>
        public DateTime UtcTimeStamp { get; private set; }
        public TimeSpan TurnAroundTime { get; set; }
        public TimeSpan BlockingDelay { get; set; }
        public TimeSpan ReceiverWait { get; set; }
        public TimeSpan TransmitterWait { get; set; }
        public int NavigationPowerLevel { get; set; }
        public int TelemetryStartPowerLevel { get; set; }
        public int TelemetryDataPowerLevel { get; set; }
        public int LinearGain { get; set; }
        public int DetectionThreshold { get; set; }
        public CIS CISChannel { get; set; }
        public bool EnableHPR400Ranging { get; set; }
        public bool EnableCommonInterrogateRanging { get; set; }
        public bool MultiElementSupport { get; set; }
        public bool ResponderMode { get; set; }
        public bool PulsePositionReplies { get; set; }
        public bool IsOff { get; set; }
        public ActivityTime ActivityTime { get; set; }

        /// <summary>
        /// UtcTimeStamp is not compared, so two snapshots taken at different times with identical
        /// settings are equal. A null argument gives false.
        /// </summary>
        public bool Equals(ConfigurationStatus6G other)
        {
            return other != null &&
                   TurnAroundTime == other.TurnAroundTime &&
                   BlockingDelay == other.BlockingDelay &&
                   ReceiverWait == other.ReceiverWait &&
                   TransmitterWait == other.TransmitterWait &&
                   NavigationPowerLevel == other.NavigationPowerLevel &&
                   TelemetryStartPowerLevel == other.TelemetryStartPowerLevel &&
                   TelemetryDataPowerLevel == other.TelemetryDataPowerLevel &&
                   LinearGain == other.LinearGain &&
                   DetectionThreshold == other.DetectionThreshold &&
                   CISChannel == other.CISChannel &&
                   EnableHPR400Ranging == other.EnableHPR400Ranging &&
                   EnableCommonInterrogateRanging == other.EnableCommonInterrogateRanging &&
                   MultiElementSupport == other.MultiElementSupport &&
                   ResponderMode == other.ResponderMode &&
                   PulsePositionReplies == other.PulsePositionReplies &&
                   IsOff == other.IsOff &&
                   ActivityTime == other.ActivityTime;
        }

    }
}
