using System;
using System.ComponentModel;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// A class which contians details about a position update which will be sent by a simulated vehicle.
    /// </summary>
    internal class PositionOutput : INotifyPropertyChanged, IEquatable<PositionOutput>
    {      
        /// <summary>
        /// Creates a new instance of the <see cref="PositionOutput"/> class.
        /// </summary>
        public PositionOutput()
        {
            // Defaults: enabled, port 50000, zero offset, 0.1 m horizontal noise and no elevation
            // noise.
            IsEnabled = true;
            UdpPort = 50000;       
            // Each instance gets its own offset object, because FromXElement reads into Offset in
            // place.
            Offset = new Engineering3D(Length.Empty, Length.Empty, Length.Empty);
            PositionStdDev = Length.FromMetres(0.1);
            ElevationStdDev = Length.FromMetres(0);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="PositionOutput"/> class.
        /// </summary>
        public PositionOutput(PositionOutput other)
        {
            IsEnabled = other.IsEnabled;
            UdpPort = other.UdpPort;
            // The offset is cloned because FromXElement changes Offset in place. A shared instance
            // would let loading one output change the other.
            Offset = new Engineering3D(other.Offset);
            // Length is a value type, so plain assignment is enough here.
            PositionStdDev = other.PositionStdDev;
            ElevationStdDev = other.ElevationStdDev;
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
        /// Gets the offset from the vehicles position where this position update should be simulated from.
        /// </summary>
        public Engineering3D Offset { get; set; }

        /// <summary>
        /// Gets the standard deviation of the noise which will be applied to the position.
        /// </summary>
        public Length PositionStdDev { get; set; }
  
        /// <summary>
        /// Gets or sets the standard deviation of the noise which will be applied to the elevation.
        /// </summary>
        public Length ElevationStdDev { get; set; }
  
        /// <summary>
        /// Writes this instance to an <see cref="XElement"/>.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            // The element names must match the ones FromXElement looks up. Lookup is by name, so
            // the order only affects how the saved XML reads.
            return new XElement(name,
                new XElement("IsEnabled", IsEnabled),
                new XElement("UdpPort", UdpPort),
                Offset.ToXElement("Offset"),
                PositionStdDev.ToXElement("PositionStdDev"),
                ElevationStdDev.ToXElement("ElevationStdDev"));
        }

        /// <summary>
        /// Reads this instance from an <see cref="XElement"/>.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
                return;

            // A missing child converts to null, so the current value is kept and partial XML is
            // accepted. Content that cannot be parsed as bool throws.
            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            UdpPort = (int?)element.Element("UdpPort") ?? UdpPort;

            // Reads into the existing Offset object instead of replacing it, so every holder of
            // that object sees the loaded values.
            Offset.FromXElement(element.Element("Offset"));

            PositionStdDev = (Length?)element.Element("PositionStdDev") ?? PositionStdDev;
            ElevationStdDev = (Length?)element.Element("ElevationStdDev") ?? ElevationStdDev;
        }

        /// <summary>
        /// Two outputs are equal only when all five settings match. A null argument gives false.
        /// </summary>
        public bool Equals(PositionOutput other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return IsEnabled == other.IsEnabled && UdpPort == other.UdpPort && Offset.Equals(other.Offset) && PositionStdDev.Equals(other.PositionStdDev) && ElevationStdDev.Equals(other.ElevationStdDev);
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
            return Equals((PositionOutput) obj);
        }
    }
}
