/*
 * Holds the V-LOC decode settings: whether to use the time carried in each sentence, a latency, an
 * expected update rate in Hz and a marker-ID range string. The settings are saved and loaded
 * through XML, copied with the copy constructor so the configuration dialog can edit a detached
 * instance, and compared with Equals to find out whether that copy differs from the live one.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.IO.Forssea.Models
{
    class VLocConfig : IEquatable<VLocConfig>
    {
        #region Constructors

        /// <summary>
        /// Defaults are sentence time on, zero latency, 1 Hz and an empty marker list.
        /// </summary>
        public VLocConfig()
        {
            UseSentenceTime = true;
            Latency = TimeSpan.Zero;
            ExpectedUpdateFrequency = 1;
            MarkerIds = string.Empty;
        }

        public VLocConfig(VLocConfig other)
        {
            UseSentenceTime = other.UseSentenceTime;
            Latency = other.Latency;
            ExpectedUpdateFrequency = other.ExpectedUpdateFrequency;
            MarkerIds = other.MarkerIds;
        }

        #endregion

        #region XML

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                    new XElement("UseSentenceTime", UseSentenceTime),
                    new XElement("Latency", Latency),
                    new XElement("ExpectedUpdateFrequency", ExpectedUpdateFrequency),
                    new XElement("MarkerIds", MarkerIds)
                );
        }
        
        public void FromXElement(XElement element)
        {
            if (element == null) { return; }
            // A missing child element casts to null, so the current value is kept. For example,
            // XML without a Latency element leaves Latency unchanged.
            UseSentenceTime = (bool?)element.Element("UseSentenceTime") ?? UseSentenceTime;
            Latency = (TimeSpan?)element.Element("Latency") ?? Latency;
            ExpectedUpdateFrequency = (double?)element.Element("ExpectedUpdateFrequency") ?? ExpectedUpdateFrequency;
            MarkerIds = (string)element.Element("MarkerIds") ?? MarkerIds;
        }

        #endregion // XML

        public bool UseSentenceTime { get; set; }

        public TimeSpan Latency { get; set; }

        /// <summary>
        /// In Hz.
        /// </summary>
        public double ExpectedUpdateFrequency { get; set; }

        public string MarkerIds { get; set; }
        
        /// <summary>
        /// The range string is re-parsed on every read, and nothing is cached.
        /// </summary>
        public IEnumerable<int> MarkerIdValues => MarkerIds.ParseRangeString();

        #region Object overrides

        public bool Equals(VLocConfig other)
        {
            if (other == null) { return false; }
            // This compares references, since the class defines no == operator, so it returns
            // early only for the same instance.
            if (this == other) { return true; }
            // All four settings must match for two configs to be equal, but
            // ExpectedUpdateFrequency is compared with EQ rather than exact ==.
            return
                UseSentenceTime == other.UseSentenceTime &&
                Latency == other.Latency &&
                ExpectedUpdateFrequency.EQ(other.ExpectedUpdateFrequency) &&
                MarkerIds == other.MarkerIds;
        }

        #endregion // Object overrides
    }
}
