/*
 * A WSM beacon whose interrogate and reply channels are either HPR "B" channels or tone channels.
 * Static lazy lists supply the selectable channels and the tone turnaround times.
 * GetTurnAroundTimes chooses between HPR and tone times by the channel's form. FormatName rewrites
 * the channel part of a name. Unlike Sst6Beacon, the channels are set directly rather than derived
 * from the address. Each instance creates a WsmUsblSensor that reads its channels and turnaround
 * time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using ElleVo.Common.Time;

namespace ElleVo.Acoustics.Models
{
    public class WsmBeacon : Beacon
    {
        public const string TypeName = "WSM";

        #region Static Properties

        /// <summary>
        /// Yields the HPR channels first, then the tone interrogate channels.
        /// </summary>
        public static IEnumerable<string> InterrogateChannels
        {
            get
            {
                foreach (var item in HprBeacon.Channels.Value)
                {
                    yield return item;
                }
                foreach (var item in ToneInterrogateChannels.Value)
                {
                    yield return item;
                }
            }
        }

        public static IEnumerable<string>  ReplyChannels
        {
            get
            {
                foreach (var item in HprBeacon.Channels.Value)
                {
                    yield return item;
                }
                foreach (var item in ToneReplyChannels.Value)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Contains "01" through "14" plus "CIF", 15 entries in total.
        /// </summary>
        public static Lazy<IEnumerable<string>> ToneInterrogateChannels = new Lazy<IEnumerable<string>>(
            () => (new List<string>(
                Enumerable.Range(1, 14).Select(x => x.ToString("D2"))) { "CIF" }));

        /// <summary>
        /// Contains "01" through "14" plus "CRF", 15 entries in total.
        /// </summary>
        public static Lazy<IEnumerable<string>> ToneReplyChannels = new Lazy<IEnumerable<string>>(
            () => (new List<string>(
                Enumerable.Range(1, 14).Select(x => x.ToString("D2"))) { "CRF" }));

        /// <summary>
        /// Contains multiples of 62.5 ms: 1 gives 62.5 ms and 14 gives 875 ms.
        /// </summary>
        public static Lazy<IEnumerable<TimeSpan>> IxmebexTurnAroundTimes = new Lazy<IEnumerable<TimeSpan>>(
            () => Enumerable.Range(1, 14).Select(x => (x * 62.5).ToTimeSpanFromMilliseconds()));

        #endregion Static Properties

        #region Constructor/Destructor

        public WsmBeacon()
            : this(Guid.NewGuid())
        {
        }

        public WsmBeacon(Guid id)
            : base(id)
        {
            // The defaults give HPR channel B21 in both directions, a 60 ms turnaround, and the
            // name "WSM B21".
            InterrogateChannel = "B21";
            ReplyChannel = InterrogateChannel;
            TurnAroundTime = TimeSpan.FromMilliseconds(60);
            Name = FormatName(string.Empty, InterrogateChannel, ReplyChannel);
            UsblSensor = new WsmUsblSensor(this);
        }

        #endregion Constructor/Destructor

        #region IXSerialize Implementation

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            element.Add(new XAttribute("Type", TypeName),
                new XAttribute("Version", "1.0"),
                new XElement("InterrogateChannel", InterrogateChannel),
                new XElement("ReplyChannel", ReplyChannel),
                new XElement("TurnAroundTime", TurnAroundTime));
            return element;
        }

        /// <summary>
        /// Missing channel elements become null. A missing TurnAroundTime throws from the explicit
        /// TimeSpan conversion. The name is not recomputed from the loaded channels.
        /// </summary>
        public override void FromXElement(XElement element)
        {
            base.FromXElement(element);

            InterrogateChannel = (string)element.Element("InterrogateChannel");
            ReplyChannel = (string)element.Element("ReplyChannel");
            TurnAroundTime = (TimeSpan)element.Element("TurnAroundTime");
        }

        #endregion IXSerialize Implementation

        #region Properties

        public override string DisplayTypeName
        {
            get { return TypeName; }
        }

        public string InterrogateChannel { get; set; }

        public string ReplyChannel { get; set; }

        public TimeSpan TurnAroundTime { get; set; }

        #endregion Properties

        #region Protected Methods

        /// <summary>
        /// The address plays no part for WSM beacons, because channels are set directly.
        /// </summary>
        protected override void HandleAddressChanged(string newAddress)
        {
        }

        #endregion Protected Methods

        #region Static Methods

        /// <summary>
        /// Any channel starting with "B" counts as HPR. A null channel throws.
        /// </summary>
        public static bool IsHprChannel(string channel)
        {
            return channel.StartsWith("B");
        }

        /// <summary>
        /// For an HPR channel, the digits after "B" are parsed ("B21" gives 21), and the single
        /// HprBeacon time for that number is yielded. For any other channel, all 14 tone times are
        /// yielded. Non-numeric text after "B" throws FormatException.
        /// </summary>
        public static IEnumerable<TimeSpan> GetTurnAroundTimes(string channel)
        {
            if (IsHprChannel(channel))
            {
                yield return HprBeacon.GetTurnAroundTime(int.Parse(channel.Substring(1)));
            }
            else
            {
                foreach (var item in IxmebexTurnAroundTimes.Value)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// For HPR, the name depends only on the interrogate channel, for example "WSM B21". For
        /// tone channels, both channels are used, for example "WSM 03-05".
        /// </summary>
        public static string FormatName(string currentName, string interrogateChannel, string replyChannel)
        {
            if (IsHprChannel(interrogateChannel))
            {
                if (string.IsNullOrWhiteSpace(currentName))
                {
                    return string.Format("WSM {0}", interrogateChannel);
                }

                // Every "B" followed by two digits is replaced. Example: "Tow WSM B21" with "B07"
                // becomes "Tow WSM B07".
                return Regex.Replace(currentName, @"B\d{2}", (match) => interrogateChannel);
            }
            else
            {
                if (string.IsNullOrWhiteSpace(currentName))
                {
                    return string.Format("WSM {0}-{1}", interrogateChannel, replyChannel);
                }

                // Replaces text shaped like "dd-dd" in the name with "interrogate-reply", e.g. a
                // two-digit tone pair such as "01-03".
                return Regex.Replace(currentName, @"\d{2}-\d{2}",
                    (match) => string.Format("{0}-{1}", interrogateChannel, replyChannel));
            }
        }

        #endregion Static Methods
    }
}
