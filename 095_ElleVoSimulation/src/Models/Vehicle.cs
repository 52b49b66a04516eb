using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.Simulation.Models
{
    /// <summary>
    /// A class for defining vehicle simulations.
    /// </summary>
    internal class Vehicle : INotifyPropertyChanged, IEquatable<Vehicle>
    {
        /// <summary>
        /// Creates a new instance of the <see cref="Vehicle"/> class.
        /// </summary>
        public Vehicle()
        {
            // A new vehicle has two position outputs and two heading outputs. Each list uses ports
            // 50000 and 50001, so by default a position output and a heading output share each
            // port.
            Name = ("Vehicle");
            AlongLine = (Length.FromMetres(300));
            OffLine = (Length.Empty);
            Elevation = (Length.Empty);
            ElevationRelativeToDtm = (false);
            HeadingOffset = Angle.Empty;
            PositionOutputs = new List<PositionOutput>
            {
                new PositionOutput {UdpPort = 50000},
                new PositionOutput {UdpPort = 50001}
            };
            // The ports set here replace HeadingOutput's own default of 50001.
            HeadingOutputs = new List<HeadingOutput>
            {
                new HeadingOutput { UdpPort = 50000 },
                new HeadingOutput { UdpPort = 50001 }
            };
        }

        /// <summary>
        /// Creates a new instance of the <see cref="Vehicle"/> class.
        /// </summary>
        public Vehicle(Vehicle other) : this()
        {
            Name = other.Name;
            AlongLine = other.AlongLine;
            OffLine = other.OffLine;
            Elevation = other.Elevation;
            ElevationRelativeToDtm = other.ElevationRelativeToDtm;
            HeadingOffset = other.HeadingOffset;
            // this() has already filled both lists with the default outputs. Clearing them keeps
            // those defaults out of the copy.
            PositionOutputs.Clear();
            // Each output is copied with its own copy constructor, so the new vehicle shares no
            // output objects with the source.
            PositionOutputs.AddRange(other.PositionOutputs.Select(i => new PositionOutput(i)));
            HeadingOutputs.Clear();
            HeadingOutputs.AddRange(other.HeadingOutputs.Select(i => new HeadingOutput(i)));
        }

        /// <summary>
        /// An event raised when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the vehicle name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the along line position component.
        /// </summary>
        public Length AlongLine { get; set; }

        /// <summary>
        /// Gets or sets the off line position component.
        /// </summary>
        public Length OffLine { get; set; }

        /// <summary>
        /// Gets or sets the elevation component.
        /// </summary>
        public Length Elevation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if the elevation is relative to the DTM.
        /// </summary>
        public bool ElevationRelativeToDtm { get; set; }

        /// <summary>
        /// Gets or sets the heading offset.
        /// </summary>
        public Angle HeadingOffset { get; set; }

        /// <summary>
        /// Gets the position update.
        /// </summary>
        public List<PositionOutput> PositionOutputs { get; private set; }

        /// <summary>
        /// Gets the heading update.
        /// </summary>
        public List<HeadingOutput> HeadingOutputs { get; private set; }

        /// <summary>
        /// Writes this instance to an <see cref="XElement"/>.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            // Each list is written as a wrapper element holding one child per output, in list
            // order.
            var element = new XElement(name,
                new XElement("Name", Name),
                AlongLine.ToXElement("AlongLine"),
                OffLine.ToXElement("OffLine"),
                Elevation.ToXElement("Elevation"),
                new XElement("ElevationRelativeToDtm", ElevationRelativeToDtm),
                HeadingOffset.ToXElement("HeadingOffset"));

            var positionOutputs = new XElement("PositionOutputs");
            positionOutputs.Add(PositionOutputs.Select(i => i.ToXElement("PositionOutput")));
            element.Add(positionOutputs);

            var headingOutputs = new XElement("HeadingOutputs");
            headingOutputs.Add(HeadingOutputs.Select(i => i.ToXElement("HeadingOutput")));
            element.Add(headingOutputs);

            return element;
        }

        /// <summary>
        /// Reads this instance from an <see cref="XElement"/>.
        /// </summary>
        public virtual void FromXElement(XElement element)
        {
            if (element == null)
                return;

            // A missing Name converts to null and keeps the current name. An empty element sets it
            // to "".
            Name = (string)element.Element("Name") ?? Name;
            AlongLine = (Length?)element.Element("AlongLine") ?? AlongLine;
            OffLine = (Length?)element.Element("OffLine") ?? OffLine;
            Elevation = (Length?)element.Element("Elevation") ?? Elevation;
            ElevationRelativeToDtm = (bool?)element.Element("ElevationRelativeToDtm") ?? ElevationRelativeToDtm;
            HeadingOffset = (Angle?)element.Element("HeadingOffset") ?? HeadingOffset;

            var positionOutputs = element.Element("PositionOutputs");
            // The list is replaced only when its wrapper is present. A missing wrapper keeps the
            // current outputs, and an empty wrapper clears them.
            if (positionOutputs != null)
            {
                PositionOutputs.Clear();
                // Each loaded output starts from its constructor defaults, not from the output it
                // replaces. A missing UdpPort therefore reads back as 50000.
                PositionOutputs.AddRange(positionOutputs.Elements("PositionOutput").Select(i => { var temp = new PositionOutput(); temp.FromXElement(i); return temp; }));
            }

            var headingOutputs = element.Element("HeadingOutputs");
            if (headingOutputs != null)
            {
                HeadingOutputs.Clear();
                // Same rule for heading outputs. A missing UdpPort here reads back as 50001, the
                // HeadingOutput default.
                HeadingOutputs.AddRange(headingOutputs.Elements("HeadingOutput").Select(i => { var temp = new HeadingOutput(); temp.FromXElement(i); return temp; }));
            }
        }

        public bool Equals(Vehicle other)
        {
            if (other == null)
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // The static string.Equals compares names ordinally and accepts null names.
            return string.Equals(Name, other.Name) && AlongLine.Equals(other.AlongLine) && OffLine.Equals(other.OffLine) && Elevation.Equals(other.Elevation) && ElevationRelativeToDtm == other.ElevationRelativeToDtm && HeadingOffset.Equals(other.HeadingOffset) && PositionOutputs.EqualsAll(other.PositionOutputs) && HeadingOutputs.EqualsAll(other.HeadingOutputs);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The runtime types must match exactly, so a derived vehicle never equals a base
            // instance.
            if (obj.GetType() != GetType())
                return false;
            return Equals((Vehicle) obj);
        }
    }
}
