using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    /// <summary>
    /// Bindable, editable copy of the common target fields. Its XML layout (Id attribute, then
    /// Name, Description, Code and Height elements) matches Target.ToXElement, so one element can
    /// build either type. It has constructors for a new id, a copy of another config, and XML.
    /// </summary>
    public class TargetConfig : BindableObject, IEquatable<TargetConfig>, IUniqueName
    {
        public TargetConfig(Guid id)
        {
            Id = id;
            Name = "Target";
            Description = string.Empty;
            Code = string.Empty;
            Height = Length.Empty;
        }

        /// <summary>
        /// Copies each field directly and does not chain to the id constructor, so no defaults are
        /// applied first.
        /// </summary>
        public TargetConfig(TargetConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            Code = other.Code;
            Height = other.Height;
        }

        public TargetConfig(XElement element) : this((Guid)element.Attribute("Id"))
        {
            // Elements missing from the XML keep the defaults assigned by the id constructor.
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Code = (string)element.Element("Code") ?? Code;
            Height = (Length?)element.Element("Height") ?? Height;
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }

        public Length Height { get; set; }

        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Code", Code),
                Height.ToXElement("Height"));
        }

        public bool Equals(TargetConfig other)
        {
            return Id == other.Id && Name == other.Name && Description == other.Description && Code == other.Code && Height == other.Height;
        }
    }
}
