using System;
using System.ComponentModel;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.Geodetics;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// A class for defining SSB simulations.
    /// </summary>
    internal class SsbOutput : INotifyPropertyChanged, IEquatable<SsbOutput>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SsbOutput"/> class.
        /// </summary>
        public SsbOutput()
        {
            // Only these two are set. IsEnabled starts false, UdpPort starts 0, and the noise
            // values start at the Length type's default.
            BeaconCode = "B33";
            Offset = Engineering3D.Zero;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SsbOutput"/> class.
        /// </summary>
        public SsbOutput(SsbOutput other)
        {
            IsEnabled = other.IsEnabled;
            UdpPort = other.UdpPort;
            BeaconCode = other.BeaconCode;
            // The offset is cloned so the copy and the source never share an Offset object.
            Offset = new Engineering3D(other.Offset);
            PositionStdDev = other.PositionStdDev;
            ElevationStdDev = other.ElevationStdDev;
        }

        /// <summary>
        /// Writes this instance to an <see cref="XElement"/>.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // PositionStdDev is written before Offset. FromXElement looks children up by name, so
            // this order has no effect on loading.
            return new XElement(name,
                new XElement("IsEnabled", IsEnabled),
                new XElement("UdpPort", UdpPort),
                new XElement("BeaconCode", BeaconCode),
                PositionStdDev.ToXElement("PositionStdDev"),
                Offset.ToXElement("Offset"),
                ElevationStdDev.ToXElement("ElevationStdDev"));
        }

        /// <summary>
        /// Reads this instance from an <see cref="XElement"/>.
        /// </summary>
        public void FromXElement(XElement element)
        {
            if (element == null)
                return;

            IsEnabled = (bool?) element.Element("IsEnabled") ?? IsEnabled;
            UdpPort = (int?)element.Element("UdpPort") ?? UdpPort;
            // A missing element converts to null and keeps the current code. An empty element
            // gives "" and replaces it.
            BeaconCode = (string)element.Element("BeaconCode") ?? BeaconCode;
            // Unlike PositionOutput, the whole Offset object is replaced here, so earlier holders
            // of the old object are not affected.
            Offset = (Engineering3D)element.Element("Offset") ?? Offset;
            PositionStdDev = (Length?)element.Element("PositionStdDev") ?? PositionStdDev;
            ElevationStdDev = (Length?)element.Element("ElevationStdDev") ?? ElevationStdDev;
        }
        /// <summary>
        /// Gets a value indicating if this output is enabled.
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
        /// Gets the standard deviation of the noise which will be applied to the elevation.
        /// </summary>
        public Length ElevationStdDev { get; set; }

        /// <summary>
        /// Not copied, not saved to XML and not compared in Equals.
        /// </summary>
        public int UpdateAttemptCount { get; set; }

        /// <summary>
        /// An event raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the simualted beacon number.
        /// </summary>
        public string BeaconCode { get; set; }

        public bool Equals(SsbOutput other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Compares every saved setting but not UpdateAttemptCount. The beacon code comparison
            // is ordinal and case-sensitive.
            return IsEnabled == other.IsEnabled && UdpPort == other.UdpPort && BeaconCode.Equals(other.BeaconCode) && Offset.Equals(other.Offset) && PositionStdDev.Equals(other.PositionStdDev) && ElevationStdDev.Equals(other.ElevationStdDev);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            if (obj.GetType() != GetType())
                return false;
            // The runtime type was checked just above, so this cast cannot fail.
            return Equals((SsbOutput) obj);
        }
    }
}
