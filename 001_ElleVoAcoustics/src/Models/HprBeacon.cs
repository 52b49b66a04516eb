namespace ElleVo.Acoustics.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Xml.Linq;
    using ElleVo.Common.Extensions;

    /// <summary>
    /// A beacon in an ACOMMS compatible LBL array.
    /// </summary>
    public class HprBeacon : Beacon
    {
        /// <summary>
        /// The type name for this beacon.
        /// </summary>
        public const string TypeName = "HPR";

        /// <summary>
        /// Initializes a new instance of the <see cref="HprBeacon" /> class.
        /// </summary>
        public HprBeacon()
            : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HprBeacon" /> class.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        public HprBeacon(Guid id) : base(id)
        {
            // B31 is the default channel, and the name is derived from it, so the two start out in
            // step.
            Channel = "B31";
            this.Name = FormatName(string.Empty, this.Channel);
            // The sensor keeps this beacon and reads its Id, Name and Channel when asked, so it is
            // created after Channel is set.
            UsblSensor = new HprUsblSensor(this);
        }

        /// <summary>
        /// Converts to an XML element.
        /// </summary>
        /// <param name="name">The user specified element name.</param>
        /// <returns>The XElement defining this beacon.</returns>
        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);

            element.Add(new XAttribute(XName.Get("Type"), TypeName));
            element.Add(new XAttribute(XName.Get("Version"), "1.0"));

            if (!string.IsNullOrEmpty(this.Channel))
            {
                element.Add(new XElement(XName.Get("Channel"), this.Channel));
            }

            return element;
        }

        /// <summary>
        /// Initializes the beacon parameters from an XML element.
        /// </summary>
        /// <param name="xElement">The XML element defining this beacon.</param>
        public override void FromXElement(XElement xElement)
        {
            base.FromXElement(xElement);
            // A missing Channel element keeps the current value instead of clearing it.
            this.Channel = (string)xElement.Element(XName.Get("Channel")) ?? this.Channel;
        }

        /// <summary>
        /// Gets a string TypeName for this beacon.
        /// </summary>
        /// <value>The TypeName of the Beacon.</value>
        public override string DisplayTypeName => TypeName;

        /// <summary>
        /// Gets or sets the channel.
        /// </summary>
        /// <value>The channel.</value>
        public string Channel { get; set; }

        public static TimeSpan GetTurnAroundTime(int channel)
        {
            // Channels 1 to 9 and the repeated-digit channels 11, 22, 33, 44 and 55 give a 30 ms
            // turn-around; every other channel gives 60 ms.
            if (channel <= 9 || channel == 11 || channel == 22 || channel == 33 || channel == 44 || channel == 55)
                return TimeSpan.FromMilliseconds(30);
            return TimeSpan.FromMilliseconds(60);
        }

        /// <summary>
        /// A blank name becomes "HPR &lt;channel&gt;". Otherwise every "B" followed by two digits
        /// is replaced with the channel, so "HPR B31" with channel "B12" becomes "HPR B12".
        /// </summary>
        public static string FormatName(string currentName, string channel)
        {
            if (string.IsNullOrWhiteSpace(currentName))
                return $"HPR {channel}";

            return Regex.Replace(currentName, @"B\d{2}", match => channel);
        }


        /// <summary>
        /// The list is built once, on first use. The B channels skip any number ending in 0 or 9,
        /// plus 91 to 98, for example B11 to B18 and then B21; B99 and M01 to M56 are added last.
        /// </summary>
        public static Lazy<IList<string>> Channels = new Lazy<IList<string>>(() =>
        {
            List<string> channels = new List<string>();
            Func<int, string> selectFunc = x => $"B{x:D2}";
            channels.AddRange(Enumerable.Range(1, 9).Select(selectFunc));
            channels.AddRange(Enumerable.Range(11, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(21, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(31, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(41, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(51, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(61, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(71, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(81, 8).Select(selectFunc));
            channels.AddRange(Enumerable.Range(99, 1).Select(selectFunc));

            Func<int, string> sq1 = x => $"M{x:D2}";
            channels.AddRange(Enumerable.Range(1, 56).Select(sq1));
            return channels;
        });
    }
}
