using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// A class which contians details about a SkV4.
    /// </summary>
    internal class SkV4ProfilerOutput : INotifyPropertyChanged, IEquatable<SkV4ProfilerOutput>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="SkV4ProfilerOutput"/> class.
        /// </summary>
        public SkV4ProfilerOutput()
        {
            // IsEnabled starts false and UdpPort starts 0. Slot 2 is within SlotNumbers (1 to 12),
            // and 0.9° is one of Resolutions. A 90° sector at 0.9° gives 100 steps. 0.5 ft is
            // 0.1524 m.
            SlotNumber = 2;
            SectorWidth = Angle.FromDegrees(90);
            Resolution = Angle.FromDegrees(0.9);
            Rotation = Angle.Empty;
            Offset = Engineering3D.Zero;
            PipeDiameter = Length.FromFeet(0.5);
            RangeStdDev = Length.FromMetres(0.005);
        }

        /// <summary>
        /// Creates a new instance of the <see cref="SkV4ProfilerOutput"/> class.
        /// </summary>
        public SkV4ProfilerOutput(SkV4ProfilerOutput other)
        {
            IsEnabled = other.IsEnabled;
            UdpPort = other.UdpPort;
            SlotNumber = other.SlotNumber;
            SectorWidth = other.SectorWidth;
            Resolution = other.Resolution;
            Rotation = other.Rotation;
            PipeDiameter = other.PipeDiameter;
            // The offset is cloned so the copy and the source never share an Offset object.
            Offset = new Engineering3D(other.Offset);
            RangeStdDev = other.RangeStdDev;
        }

        /// <summary>
        /// Writes this instance to an <see cref="XElement"/>.
        /// </summary>
        public XElement ToXElement(XName name)
        {
            // The element names must match the ones FromXElement reads. The order has no effect on
            // loading.
            return new XElement(name,
                new XElement("IsEnabled", IsEnabled),
                new XElement("UdpPort", UdpPort),
                new XElement("SlotNumber", SlotNumber),
                SectorWidth.ToXElement("SectorWidth"),
                Resolution.ToXElement("Resolution"),
                Rotation.ToXElement("Rotation"),
                Offset.ToXElement("Offset"),
                PipeDiameter.ToXElement("PipeDiameter"),
                RangeStdDev.ToXElement("RangeStdDev"));
        }
        
        /// <summary>
        /// Reads this instance from an <see cref="XElement"/>.
        /// </summary>
        public void FromXElement(XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
                return;

            IsEnabled = (bool?)element.Element("IsEnabled") ?? IsEnabled;
            UdpPort = (int?)element.Element("UdpPort") ?? UdpPort;
            // The stored slot number is taken as it is, without checking it against SlotNumbers.
            SlotNumber = (int?)element.Element("SlotNumber") ?? SlotNumber;
            SectorWidth = (Angle?)element.Element("SectorWidth") ?? SectorWidth;
            Resolution = (Angle?)element.Element("Resolution") ?? Resolution;
            Rotation = (Angle?)element.Element("Rotation") ?? Rotation;
            // Replaces the Offset object rather than reading into it, and keeps the current one
            // when the element is missing.
            Offset = (Engineering3D)element.Element("Offset") ?? Offset;
            PipeDiameter = (Length?)element.Element("PipeDiameter") ?? PipeDiameter;
            RangeStdDev = (Length?)element.Element("RangeStdDev") ?? RangeStdDev;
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
        /// Gets or sets the slot number which will be simulated.
        /// </summary>
        public int SlotNumber { get; set; }

        /// <summary>
        /// Gets the slot numbers which can be simulated.
        /// </summary>
        public IEnumerable<int> SlotNumbers => Enumerable.Range(1, 12);

        /// <summary>
        /// Gets or sets the width of the detection sector. This is set by the profiler software.
        /// </summary>
        public Angle SectorWidth { get; set; }

        /// <summary>
        /// Gets or sets the angular resolution between beams in units of degrees.
        /// </summary>
        public Angle Resolution { get; set; }

        /// <summary>
        /// Gets the permissable scan resolution in units of degrees for an SP90 profiler.
        /// </summary>
        public IEnumerable<Angle> Resolutions
        {
            // The sequence is rebuilt on each enumeration and each value doubles the one before.
            // Over a 90° sector these give 200, 100, 50 and 25 steps.
            get
            {
                yield return Angle.FromDegrees(0.45);
                yield return Angle.FromDegrees(0.9);
                yield return Angle.FromDegrees(1.8);
                yield return Angle.FromDegrees(3.6);
            }
        }

        /// <summary>
        /// Gets the rotation of the SkV4 about the pipeline in degrees. 
        /// A rotation of 0 will have the center of the scan pointing "up"
        /// relative to the vehicle that the SkV4 is mounted to. A positive
        /// rotation is counter-clockwise.
        /// </summary>
        public Angle Rotation { get; set; }

        /// <summary>
        /// Gets or sets the offset which will be applied to the vehilce before calculating the beams.
        /// </summary>
        public Engineering3D Offset { get; set; }

        /// <summary>
        /// Gets or sets the standard deviation of the noise which will be applied to the range.
        /// </summary>
        public Length RangeStdDev { get; set; }

        /// <summary>
        /// Gets or sets the diameter of the pipe the SkV4 is in.
        /// </summary>
        public Length PipeDiameter { get; set; }

        /// <summary>
        /// Not copied, not saved to XML and not compared in Equals.
        /// </summary>
        public int UpdateAttemptCount { get; set; }

        public bool Equals(SkV4ProfilerOutput other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // The static Equals treats two null offsets as equal and a single null as unequal, so
            // it never throws on a null Offset.
            return IsEnabled == other.IsEnabled && UdpPort == other.UdpPort && SlotNumber == other.SlotNumber && SectorWidth.Equals(other.SectorWidth) && Resolution.Equals(other.Resolution) && Rotation.Equals(other.Rotation) && Equals(Offset, other.Offset) && PipeDiameter.Equals(other.PipeDiameter) && RangeStdDev.Equals(other.RangeStdDev);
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
            return Equals((SkV4ProfilerOutput) obj);
        }
    }
}
