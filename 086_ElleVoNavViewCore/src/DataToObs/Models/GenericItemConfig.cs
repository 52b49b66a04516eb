/*
 * Holds one configured item (a Guid identity, name, description, scale factor, field type and unit
 * name) and can copy it, write it to XML, read it back and compare it by value. The copy
 * constructor keeps the source Id and UpdateFrom copies every other field, so a copy equals its
 * source. FromXElement overlays only the child elements that are present and keeps the current
 * values for the rest.
 */
using System;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public class GenericItemConfig : IEquatable<GenericItemConfig>, IUniqueFieldType, IUniqueName
    {
        public static GenericItemConfig CreateNext(GenericItemConfig last)
        {
            // With a null argument this is just a default item. Otherwise only FieldType and
            // UnitName carry over, while the Id is new and Name, Description and Scale start from
            // the defaults.
            return last == null ? new GenericItemConfig() : new GenericItemConfig() { FieldType = last.FieldType, UnitName = last.UnitName};
        }

        public GenericItemConfig()
        {
            Id = System.Guid.NewGuid();
            Scale = 1.0;
            FieldType = FieldType.Ftype0;
            UnitName = "--";
            Description = string.Empty;
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public double Scale { get; set; }

        public FieldType FieldType { get; set; }

        public string UnitName { get; set; }

        public GenericItemConfig(GenericItemConfig other)
        {
            this.Id = other.Id;
            this.UpdateFrom(other);
        }

        /// <summary>
        /// Copies everything except Id, so an item can take another's values without changing its
        /// identity.
        /// </summary>
        public void UpdateFrom(GenericItemConfig other)
        {
            Scale = other.Scale;

            FieldType = other.FieldType;

            UnitName = other.UnitName;

            Description = other.Description;

            Name = other.Name;
        }

        public XElement ToXElement(XName name)
        {
            return new XElement(name, new XElement("Id", Id), new XElement("Name", Name), new XElement("Scale", Scale),
                new XElement("FieldType", FieldType), new XElement("UnitName", UnitName), 
                new XElement("Description", Description));
        }

        public void FromXElement(XElement element)
        {
            // Each nullable cast yields null when its child element is missing, and ?? then keeps
            // the current value. For example, an element holding only <Scale>2.5</Scale> sets
            // Scale to 2.5 and leaves the other fields as they were. A present but malformed Id or
            // Scale makes the cast throw FormatException.
            Id = (Guid?)element.Element("Id") ?? Id;
            Name = (string) element.Element("Name") ?? Name;
            Scale = (double?)element.Element("Scale") ?? Scale;
            FieldType = element.GetElementValue("FieldType", FieldType);
            UnitName = (string)element.Element("UnitName") ?? UnitName;

            Description = (string)element.Element("Description") ?? Description;
        }

        public bool Equals(GenericItemConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;

            return Id.Equals(other.Id) && 
                Name == other.Name && 
                Description == other.Description && 
                Scale.Equals(other.Scale) && 
                FieldType == other.FieldType && 
                UnitName == other.UnitName;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((GenericItemConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Mixes the same six fields that Equals compares, using multiply-by-397 and XOR.
                // The unchecked block lets the products wrap instead of throwing.
                var hashCode = Id.GetHashCode();
                hashCode = (hashCode * 397) ^ (Name != null ? Name.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ (Description != null ? Description.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ Scale.GetHashCode();
                hashCode = (hashCode * 397) ^ (int) FieldType;
                hashCode = (hashCode * 397) ^ (UnitName != null ? UnitName.GetHashCode() : 0);
                return hashCode;
            }
        }
    }
}
