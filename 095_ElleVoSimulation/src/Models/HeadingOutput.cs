using System;
using System.ComponentModel;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// Settings for the heading messages a simulated vehicle sends over UDP: on/off, port, a fixed
    /// offset and the noise level.
    /// </summary>
    internal class HeadingOutput : INotifyPropertyChanged, IEquatable<HeadingOutput>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="HeadingOutput"/> class.
        /// </summary>
        public HeadingOutput()
        {
            // Defaults: enabled, port 50001, no heading offset, 0.01° of noise.
            IsEnabled = true;
            UdpPort = 50001;
            HeadingOffset = Angle.Empty;
            HeadingStdDev = Angle.FromDegrees(0.01);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="HeadingOutput"/> class.
        /// </summary>
        public HeadingOutput(HeadingOutput other)
        {
            IsEnabled = other.IsEnabled;
            UdpPort = other.UdpPort;          
            // Angle is a value type, so these assignments copy the values and the two instances
            // share no state.
            HeadingOffset = other.HeadingOffset;
            HeadingStdDev = other.HeadingStdDev;
        }

        /// <summary>
        /// An event raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets a value indicating if this output is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the UDP port this output will send its data to.
        /// </summary>
        public int UdpPort { get; set; }

        /// <summary>
        /// Gets the offset which will be applied to the heading.
        /// </summary>
        public Angle HeadingOffset { get; set; }

        /// <summary>
        /// Gets the standard deviation of the noise which will be applied to the heading.
        /// </summary>
        public Angle HeadingStdDev { get; set; }
    
        /// <summary>
        /// Writes this instance to an <see cref="XElement"/>.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // The element names must match the ones FromXElement reads back.
            return new XElement(name,
                new XElement("IsEnabled", IsEnabled),
                new XElement("UdpPort", UdpPort),
                HeadingOffset.ToXElement("HeadingOffset"),
                HeadingStdDev.ToXElement("HeadingStdDev"));
        }

        /// <summary>
        /// Reads this instance from an <see cref="XElement"/>.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
                return;

            // Any missing child keeps its current value, so a partly written element only
            // overrides what it contains.
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            UdpPort = (int?)element.Element("UdpPort") ?? UdpPort;
            HeadingOffset = (Angle?)element.Element("HeadingOffset") ?? HeadingOffset;
            HeadingStdDev = (Angle?)element.Element("HeadingStdDev") ?? HeadingStdDev;
        }

        /// <summary>
        /// Two outputs are equal only when the on/off state, port, offset and noise all match. A
        /// null argument gives false.
        /// </summary>
        public bool Equals(HeadingOutput other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return IsEnabled == other.IsEnabled && UdpPort == other.UdpPort && HeadingOffset.Equals(other.HeadingOffset) && HeadingStdDev.Equals(other.HeadingStdDev);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The runtime types must match exactly, so a derived instance never equals a base
            // instance.
            if (obj.GetType() != GetType())
                return false;
            return Equals((HeadingOutput) obj);
        }
    }
}
