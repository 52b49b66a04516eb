namespace ElleVo.IO.Rov.Lanbedex.Lext1.Models
{
    using System;
    using System.Xml.Linq;
    using System.Text;
    using Common.Time;

    /// <summary>
    /// Contains the settings for the NMEA0183 decode strategy.
    /// </summary>
    internal class Lext1Config : IEquatable<Lext1Config>
    {
        /// <summary>
        /// Gets or sets the minimum allowable latency.
        /// </summary>
        public static TimeSpan MinimumLatency = TimeSpan.FromSeconds(0);

        /// <summary>
        /// Gets or sets the maximum allowable latency.
        /// </summary>
        public static TimeSpan MaximumLatency = TimeSpan.FromSeconds(3);

        /// <summary>
        /// Initializes a new instance of the <see cref="Lext1Config" /> class.
        /// </summary>
        public Lext1Config()
        {
            Latency = TimeSpan.Zero;
            VesselReferenceBodyDataSourceId = Guid.Empty;
            RovReferenceBodyDataSourceId = Guid.Empty;
            KpDataSourceId = Guid.Empty;
            // The default is the two-character escaped text, not a line-feed character.
            // GetNewLineValue turns it into byte 10.
            NewLine = @"\n";
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Lext1Config" /> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public Lext1Config(Lext1Config other)
        {
            // Every field is a value type or an immutable string, so the copy shares no mutable
            // state with other.
            Latency = other.Latency;
            VesselReferenceBodyDataSourceId = other.VesselReferenceBodyDataSourceId;
            RovReferenceBodyDataSourceId = other.RovReferenceBodyDataSourceId;
            KpDataSourceId = other.KpDataSourceId;
            NewLine = other.NewLine;
        }

        /// <summary>
        /// Retrieve the data from this stored object.
        /// </summary>
        /// <param name="name">The configuration is saved to this element name.</param>
        public XElement ToXElement(XName name)
        {
            // All five settings are always written, including empty Guids, so FromXElement can
            // read them back.
            return new XElement(name,
                                new XElement(nameof(Latency), Latency),
                                new XElement(nameof(VesselReferenceBodyDataSourceId), VesselReferenceBodyDataSourceId),
                                new XElement(nameof(RovReferenceBodyDataSourceId), RovReferenceBodyDataSourceId),
                                new XElement(nameof(KpDataSourceId), KpDataSourceId),
                                new XElement(nameof(NewLine), NewLine)
                                );
        }

        /// <summary>
        /// Populate this settings object from XML element.
        /// </summary>
        /// <param name="element">The XML element that contains the settings.</param>
        public void FromXElement(XElement element)
        {
            // A missing element leaves every setting as it is.
            if (element == null)
            {
                return;
            }

            // Each missing child element keeps its current value. This lets older XML that lacks
            // NewLine still load.
            Latency = (TimeSpan?)element.Element(nameof(Latency)) ?? Latency;
            VesselReferenceBodyDataSourceId = (Guid?)element.Element(nameof(VesselReferenceBodyDataSourceId)) ?? VesselReferenceBodyDataSourceId;
            RovReferenceBodyDataSourceId = (Guid?)element.Element(nameof(RovReferenceBodyDataSourceId)) ?? RovReferenceBodyDataSourceId;
            KpDataSourceId = (Guid?)element.Element(nameof(KpDataSourceId)) ?? KpDataSourceId;
            NewLine = (string)element.Element(nameof(NewLine)) ?? NewLine;
        }

        /// <summary>
        /// Gets or sets the latency of the OEM file, measured from when the OEM file reports the event until the time it is
        /// written to the OPT file.
        /// </summary>
        public TimeSpan Latency { get; set; }

        private const string NewLineDefault = "\n";
        public string NewLine { get; set; }

        public byte[] GetNewLineValue()
        {
	        // Only the escapes \n and \r are translated. For example, the text \r\n (four
	        // characters) becomes the bytes 13 and 10, and other characters pass through
	        // unchanged.
	        var value = NewLine.Replace(@"\n", "\n").Replace(@"\r", "\r");
	        // An empty terminator falls back to a single line feed, so a message end can always be
	        // found.
	        if (string.IsNullOrEmpty(value))
	        {
		        return Encoding.ASCII.GetBytes("\n");
	        }
	        return Encoding.ASCII.GetBytes(value);
        }

        /// <summary>
        /// Gets or sets the vessel reference body data source id.
        /// </summary>
        public Guid VesselReferenceBodyDataSourceId { get; set; }

        /// <summary>
        /// Gets or sets the rov reference body data source id. Will be vehicle reference for LARS.
        /// </summary>
        public Guid RovReferenceBodyDataSourceId { get; set; }

        /// <summary>
        /// Gets or sets the data source id for a KP distance observation value.
        /// </summary>
        public Guid KpDataSourceId { get; set; }
        
        /// <summary>
        /// Check if the other object has the same values as this one.
        /// </summary>
        /// <param name="other">The other object.</param>
        public bool Equals(Lext1Config other)
        {
            if (other == null)
            {
                return false;
            }

            // NewLine is compared as the raw escaped text, so \n and a literal line-feed character
            // count as different.
            return ReferenceEquals(this, other)
                   || (
                       Latency == other.Latency
                       && VesselReferenceBodyDataSourceId == other.VesselReferenceBodyDataSourceId
                       && RovReferenceBodyDataSourceId == other.RovReferenceBodyDataSourceId
                       && KpDataSourceId == other.KpDataSourceId
                       && NewLine == other.NewLine
                   );
        }
    }
}
