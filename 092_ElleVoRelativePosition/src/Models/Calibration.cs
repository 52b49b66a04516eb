/*
 * Holds one calibration: an id, name, description, timestamp, three lengths and three angles. It
 * converts to and from XML, and ToXElement writes child elements under the same names that
 * FromXElement reads back. When reading, name and description are always overwritten, a missing
 * timestamp becomes the current time, and a missing measurement keeps the value the instance
 * already held. Equals compares all ten properties.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.RelativePosition.Models
{
    internal class Calibration : Common.Interfaces.IUniqueName, IEquatable<Calibration>
    {
        public Calibration(Guid id)
        {
            this.Id = id;
            // The chained assignment sets Z and then Y to the empty distance, and X takes Y's
            // value, so all three start equal. Name and Description stay null and DateTime keeps
            // its default.
            this.Y = Z = Length.EmptyDistance;
            this.X = Y;
            // Gamma, Beta and Alpha all end up as the empty angle.
            this.Beta  = this.Gamma = Angle.Empty;
            this.Alpha = this.Beta;
        }

        public Calibration(Calibration other)
        {
            this.Id = other.Id;
            this.Name = other.Name;
            this.Description = other.Description;
            this.DateTime = other.DateTime;
            this.X = other.X;
            this.Y = other.Y;
            this.Z = other.Z;
            this.Alpha = other.Alpha;
            this.Beta = other.Beta;
            this.Gamma = other.Gamma;
        }

        public System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            return new System.Xml.Linq.XElement(name,
                new System.Xml.Linq.XElement("Name", this.Name),
                new System.Xml.Linq.XElement("Description", Description),
                new System.Xml.Linq.XElement("DateTime", DateTime),
                X.ToXElement("X"),
                Y.ToXElement("Y"),
                Z.ToXElement("Z"),
                Alpha.ToXElement("Alpha"),
                Beta.ToXElement("Beta"),
                Gamma.ToXElement("Gamma"));
        }

        public void FromXElement(System.Xml.Linq.XElement element)
        {
            // A null element leaves every property unchanged.
            if (element == null)
            {
                return;
            }

            // Casting a missing child to string yields null, so an absent Name or Description
            // clears any earlier value.
            this.Name = (string)element.Element("Name");
            this.Description = (string)element.Element("Description");

            // A missing DateTime child converts to null and falls back to the current local time,
            // so two reads of the same element can differ. A child with unparsable text makes the
            // cast throw.
            this.DateTime = (DateTime?)element.Element("DateTime") ?? DateTime.Now;

            // When the cast yields null, the current value is kept. An element without X therefore
            // leaves the empty distance set by the Guid constructor, or whatever was there before.
            this.X = (Length?)element.Element("X") ?? this.X;
            this.Y = (Length?)element.Element("Y") ?? this.Y;
            this.Z = (Length?)element.Element("Z") ?? this.Z;
            this.Alpha = (Angle?)element.Element("Alpha") ?? this.Alpha;
            this.Beta = (Angle?)element.Element("Beta") ?? this.Beta;
            this.Gamma = (Angle?)element.Element("Gamma") ?? this.Gamma;
        }

        public Guid Id
        {
            get;
            set;
        }

        public string Name
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        public DateTime DateTime
        {
            get;
            set;
        }

        public Length X
        {
            get;
            set;
        }

        public Length Y
        {
            get;
            set;
        }

        public Length Z
        {
            get;
            set;
        }

        public Angle Alpha
        {
            get;
            set;
        }

        public Angle Beta
        {
            get;
            set;
        }

        public Angle Gamma
        {
            get;
            set;
        }

        /// <summary>
        /// DateTime is included, so two calibrations with equal measurements but different
        /// timestamps are not equal.
        /// </summary>
        public bool Equals(Calibration other)
        {
            return ( ( this.Id == other.Id ) &&
                   ( this.Name == other.Name ) &&
                   ( this.Description == other.Description ) &&
                   ( this.DateTime == other.DateTime) &&
                   ( this.X == other.X ) &&
                   ( this.Y == other.Y ) &&
                   ( this.Z == other.Z ) &&
                   ( this.Alpha == other.Alpha ) &&
                   ( this.Beta == other.Beta ) &&
                   ( this.Gamma == other.Gamma ) );
        }
    }
}
