/*
 * Holds a vessel data source's name, raw-data id, lever arm and the PitchCMinusO, RollCMinusO and
 * HeadingCMinusO angles, and round-trips them through XML. ToXElement writes the child elements
 * that FromXElement reads back, so the element names in both methods must stay in step. The XML
 * constructor first applies the id constructor's defaults, then lets FromXElement overwrite every
 * property, Id included. Equality compares every value except Id.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;

namespace ElleVo.UsblCal.Models
{
    public class VesselDataSourceReference : BindableObject, IEquatable<VesselDataSourceReference>
    {
        public static VesselDataSourceReference CreateNone()
        {
            // Guid.Empty marks the none entry; Name repeats the constructor default.
            return new VesselDataSourceReference(Guid.Empty)
            {
                Name = "None"
            };
        }

        public VesselDataSourceReference(Guid id)
        {
            Id = id;
            Name = "None";
            LeverArm = Engineering3D.Zero;
            PitchCMinusO = Angle.Empty;
            RollCMinusO = Angle.Empty;
            HeadingCMinusO = Angle.Empty;
            RawDataId = Guid.Empty;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XElement(XName.Get("Id"), Id),
                new XElement(XName.Get("Name"), Name),
                new XElement(XName.Get("RawDataId"), RawDataId),
                LeverArm.ToXElement(XName.Get("LeverArm")),
                PitchCMinusO.ToXElement(XName.Get("PitchCMinusO")),
                RollCMinusO.ToXElement(XName.Get("RollCMinusO")),
                HeadingCMinusO.ToXElement(XName.Get("HeadingCMinusO")));
        }

        /// <summary>
        /// The id argument is replaced by the element's Id once FromXElement runs.
        /// </summary>
        public VesselDataSourceReference(Guid id, XElement element) : this(id)
        {
            FromXElement(element);
        }

        public void FromXElement(XElement element)
        {
            // The explicit Guid cast throws if the Id element is absent, whereas a missing Name
            // element yields a null Name.
            Id = (Guid)element.Element("Id");
            Name = (string)element.Element("Name");
            // The nullable cast tolerates XML with no RawDataId element, falling back to
            // Guid.Empty.
            RawDataId = (Guid?)element.Element("RawDataId") ?? Guid.Empty;
            LeverArm = new Engineering3D(element.Element("LeverArm"));
            PitchCMinusO = new Angle(element.Element("PitchCMinusO"));
            RollCMinusO = new Angle(element.Element("RollCMinusO"));
            HeadingCMinusO = new Angle(element.Element("HeadingCMinusO"));
        }

        public VesselDataSourceReference(VesselDataSourceReference other)
        {
            Id = other.Id;
            Name = other.Name;
            RawDataId = other.RawDataId;
            // LeverArm gets a new Engineering3D built from the source, while the angles are
            // assigned as they are.
            LeverArm = new Engineering3D(other.LeverArm);
            PitchCMinusO = other.PitchCMinusO;
            RollCMinusO = other.RollCMinusO;
            HeadingCMinusO = other.HeadingCMinusO;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }

        public Guid RawDataId { get; set; }

        public Engineering3D LeverArm { get; set; }
        public Angle PitchCMinusO { get; set; }
        public Angle RollCMinusO { get; set; }
        public Angle HeadingCMinusO { get; set; }

        public bool Equals(VesselDataSourceReference other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Id is left out, so two references with different ids but equal values compare equal.
            return Name == other.Name &&
                RawDataId.Equals(other.RawDataId) &&
                LeverArm.Equals(other.LeverArm) &&
                PitchCMinusO.Equals(other.PitchCMinusO) &&
                RollCMinusO.Equals(other.RollCMinusO) &&
                HeadingCMinusO.Equals(other.HeadingCMinusO);
        }

        public override Boolean Equals(Object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            // The exact type check means an instance never equals an instance of a derived type.
            if (obj.GetType() != GetType())
                return false;

            return Equals((VesselDataSourceReference)obj);
        }
    }
}
