/*
 * Holds the stored settings of an articulated frame: identity, name, description, row version,
 * real-time settings and ordered frame configs. It supports XML round trips and value equality.
 * FromXElement keeps the current value for any missing element, so the constructor defaults act as
 * fallbacks. The copy constructor copies the frame list and the real-time settings into new
 * objects.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.MathEx;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.ConnectionService.ArticulatedFrameConnection.Models
{
    internal class Config : IEquatable<Config>
    {
        public Config()
        {
            // Every new Config gets a random Id; callers that need a fixed id overwrite it.
            Id = Guid.NewGuid();
            Name = "Frame";
            Description = string.Empty;
            Frames = new List<FrameConfig>();
            RealTimeConfig = new RealTimeConfig();
        }

        /// <summary>
        /// RowVersion is not copied, so the copy reports IsUpdated as true.
        /// </summary>
        public Config(Config other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Frames = new List<FrameConfig>(other.Frames.Select(i => new FrameConfig(i)));
            RealTimeConfig = new RealTimeConfig(other.RealTimeConfig);
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string RowVersion { get; set; }

        /// <summary>
        /// Derived from RowVersion: true when it is null or empty. Setting true clears RowVersion;
        /// setting false does nothing, so only a RowVersion read from XML or assigned directly
        /// makes it false.
        /// </summary>
        public bool IsUpdated
        {
            get => RowVersion is null or "";
            set
            {
                if (value)
                    RowVersion = string.Empty;
            }
        }

        public RealTimeConfig RealTimeConfig { get; private set; }

        public List<FrameConfig> Frames { get; set; }

        /// <summary>
        /// XElement ignores null content, so an empty RowVersion writes no attribute at all.
        /// </summary>
        public XElement ToXElement(XName name) => new XElement(name,
            new XElement("Id", Id),
            new XElement("Name", Name),
            new XElement("Description", Description),
            RowVersion is null or "" ? null : new XAttribute("RowVersion", RowVersion),
            this.RealTimeConfig.ToXElement("RealTimeConfig"),
            Frames.ToArrayXElement(m => m.ToXElement("Frame"), "Frames")
        );

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            // A missing attribute becomes an empty string, so a config loaded without a RowVersion
            // counts as updated.
            this.RowVersion = (string)element.Attribute("RowVersion") ?? string.Empty;
            this.RealTimeConfig.FromXElement(element.Element("RealTimeConfig"));

            // The frame list is rebuilt in document order, and null results from
            // FrameConfig.Create are skipped.
            Frames.Clear();
            foreach (var frame in element.Element("Frames").FromArrayXElement<FrameConfig>(FrameConfig.Create, "Frame"))
                if (frame != null)
                    Frames.Add(frame);
        }

        /// <summary>
        /// RowVersion is not compared, so two configs that differ only in version are equal.
        /// </summary>
        public bool Equals(Config other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            return Id.Equals(other.Id)
                && Name == other.Name
                && Description == other.Description
                && Frames.EqualsAll(other.Frames)
                && RealTimeConfig.Equals(other.RealTimeConfig)
                ;
        }
    }

    internal class RealTimeConfig : IEquatable<RealTimeConfig>
    {
        private TimeSpan updateInterval;

        public RealTimeConfig()
        {
            ReferenceBodyDataSourceId = Guid.Empty;
            // Default update interval is 0.5 s.
            UpdateInterval = TimeSpan.FromSeconds(0.5);
            RotationSequence = RotationSequence.ZYX;
        }
        public RealTimeConfig(RealTimeConfig other)
        {
            ReferenceBodyDataSourceId = other.ReferenceBodyDataSourceId;
            UpdateInterval = other.UpdateInterval;
            RotationSequence = other.RotationSequence;
        }

        /// <summary>
        /// Clamped to at least 0.05 s: a value of 0.01 s is stored as 0.05 s. XML loading goes
        /// through this setter too.
        /// </summary>
        public TimeSpan UpdateInterval { get => updateInterval; set => updateInterval = value.Clamp(TimeSpan.FromSeconds(0.05), TimeSpan.MaxValue); }

        public Guid ReferenceBodyDataSourceId { get; set; }
        public RotationSequence RotationSequence { get; set; }

        public XElement ToXElement(XName name) => new XElement(name,
            new XElement("ReferenceBodyDataSourceId", ReferenceBodyDataSourceId),
            new XElement("RotationSequence", RotationSequence),
            new XElement("UpdateInterval", UpdateInterval)
        );

        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            ReferenceBodyDataSourceId = (Guid?)element.Element("ReferenceBodyDataSourceId") ?? ReferenceBodyDataSourceId;
            // GetElementValue receives the current sequence as its default for a missing element.
            RotationSequence = element.GetElementValue("RotationSequence", RotationSequence);
            UpdateInterval = (TimeSpan?)element.Element("UpdateInterval") ?? UpdateInterval;
        }

        public bool Equals(RealTimeConfig other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return ReferenceBodyDataSourceId == other.ReferenceBodyDataSourceId
                   && UpdateInterval == other.UpdateInterval
                   && RotationSequence == other.RotationSequence;
        }
    }

    internal enum RotationAxis { X, Y, Z };
}
