/*
 * Describes one simulated Rov: its name, its position along the line, across it and in elevation,
 * whether that elevation is relative to the DTM, a heading offset, and four output objects
 * (heading, SSB and two profilers). The parameterless constructor supplies defaults. The copy
 * constructor chains to it and then overwrites every value, building new output objects from the
 * source. ToXElement writes the same set of elements that FromXElement overlays, and Equals
 * compares every value, passing the outputs to their own Equals.
 */
using System;
using System.ComponentModel;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using static System.FormattableString;

namespace ElleVo.Simulation.Models
{
    internal class Rov : INotifyPropertyChanged, IEquatable<Rov>
    {
        public Rov()
        {
            Name = nameof(Rov);
            AlongLine = Length.FromMetres(10);
            OffLine = Length.Empty;
            Elevation = Length.Empty;
            ElevationRelativeToDtm = true;
            HeadingOffset = Angle.Empty;

            HeadingOutput = new HeadingOutput();
            SsbOutput = new SsbOutput();

            // The two default profilers differ only in UDP port, slot number and the sign of the
            // first offset component (-1 m against 1 m).
            MasterProfiler = new SkV4ProfilerOutput { UdpPort = 50020, SlotNumber = 2, Offset = new Engineering3D(Length.FromMetres(-1), Length.FromMetres(2), Length.FromMetres(0.5)) };
            SlaveProfiler = new SkV4ProfilerOutput { UdpPort = 50021, SlotNumber = 3, Offset = new Engineering3D(Length.FromMetres(1), Length.FromMetres(2), Length.FromMetres(0.5)) };
        }

        /// <summary>
        /// Chaining to this() first builds default outputs, which are then replaced. The
        /// replacements are new instances built from other's outputs, so this copy does not share
        /// output objects with other.
        /// </summary>
        public Rov(Rov other) : this()
        {
            Name = other.Name;

            AlongLine = other.AlongLine;
            OffLine = other.OffLine;
            Elevation = other.Elevation;
            ElevationRelativeToDtm = other.ElevationRelativeToDtm;
            HeadingOffset = other.HeadingOffset;

            HeadingOutput = new HeadingOutput(other.HeadingOutput);
            SsbOutput = new SsbOutput(other.SsbOutput);

            MasterProfiler = new SkV4ProfilerOutput(other.MasterProfiler);
            SlaveProfiler = new SkV4ProfilerOutput(other.SlaveProfiler);
        }

        public System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            var element = new System.Xml.Linq.XElement(name,
                new System.Xml.Linq.XElement("Name", Name),
                AlongLine.ToXElement("AlongLine"),
                OffLine.ToXElement("OffLine"),
                Elevation.ToXElement("Elevation"),
                new System.Xml.Linq.XElement("ElevationRelativeToDtm", ElevationRelativeToDtm),
                HeadingOffset.ToXElement("HeadingOffset"));

            // Each output child is added only when its property is not null. HeadingOutput has a
            // public setter and can be set to null. The other three are assigned only in the
            // constructors.
            if (SsbOutput != null)
            {
                element.Add(SsbOutput.ToXElement("SsbOutput"));
            }

            if (HeadingOutput != null)
            {
                element.Add(HeadingOutput.ToXElement("HeadingOutput"));
            }

            if (MasterProfiler != null)
            {
                element.Add(MasterProfiler.ToXElement("MasterProfiler"));
            }

            if (SlaveProfiler != null)
            {
                element.Add(SlaveProfiler.ToXElement("SlaveProfiler"));
            }

            return element;
        }

        public void FromXElement(System.Xml.Linq.XElement element)
        {
            if (element == null)
            {
                return;
            }

            // The string cast yields null for an absent child, which keeps the current Name. The
            // other values likewise keep their current value whenever their cast yields null, so a
            // partial element overrides only what it contains.
            Name = (string)element.Element("Name") ?? Name;
            AlongLine = (Length?)element.Element("AlongLine") ?? AlongLine;
            OffLine = (Length?)element.Element("OffLine") ?? OffLine;
            Elevation = (Length?)element.Element("Elevation") ?? Elevation;
            ElevationRelativeToDtm = (bool?)element.Element("ElevationRelativeToDtm") ?? ElevationRelativeToDtm;
            HeadingOffset = (Angle?)element.Element("HeadingOffset") ?? HeadingOffset;
            // The output objects are updated in place rather than replaced, so they must already
            // exist. Each one receives null when its child element is absent.
            HeadingOutput.FromXElement(element.Element("HeadingOutput"));
            SsbOutput.FromXElement(element.Element("SsbOutput"));
            MasterProfiler.FromXElement(element.Element("MasterProfiler"));
            SlaveProfiler.FromXElement(element.Element("SlaveProfiler"));
        }

        public string Name { get; set; }

        public Length AlongLine { get; set; }
        public Length OffLine { get; set; }
        public Length Elevation { get; set; }
        public bool ElevationRelativeToDtm { get; set; }
        public Angle HeadingOffset { get; set; }
        public HeadingOutput HeadingOutput { get; set; }
        public SsbOutput SsbOutput { get; private set; }
        public SkV4ProfilerOutput MasterProfiler { get; private set; }
        public SkV4ProfilerOutput SlaveProfiler { get; private set; }
        public event PropertyChangedEventHandler PropertyChanged;

        #region Equality

        public bool Equals(Rov other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // Name uses the static string.Equals, so two null names count as equal. The output
            // comparisons call Equals on this instance's objects.
            return string.Equals(Name, other.Name) &&
                   AlongLine.Equals(other.AlongLine) &&
                   OffLine.Equals(other.OffLine) &&
                   Elevation.Equals(other.Elevation) &&
                   ElevationRelativeToDtm == other.ElevationRelativeToDtm &&
                   HeadingOffset.Equals(other.HeadingOffset) &&
                   HeadingOutput.Equals(other.HeadingOutput) &&
                   SsbOutput.Equals(other.SsbOutput) &&
                   MasterProfiler.Equals(other.MasterProfiler) &&
                   SlaveProfiler.Equals(other.SlaveProfiler);
        }

        public override bool Equals(object obj) => !(obj is null) && (ReferenceEquals(this, obj) || (obj.GetType() == GetType() && Equals((Rov)obj)));

        #endregion
    }
}
