/*
 * Abstract base for calculation targets. It holds an id, the descriptive fields and Height, and
 * creates a DataSource for itself that subclasses add children to. The XML and config constructors
 * chain to the id constructor, so its defaults apply to anything the input lacks; for example, XML
 * with no Name element gives "Target". GetConfig produces a plain TargetConfig of the common
 * fields, which ApplyConfig can later copy back.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Xml.Linq;

namespace ElleVo.Calculations.Models
{
    public abstract class Target : IUniqueName, IEquatable<Target>
    {

        protected Target(Guid id)
        {
            Id = id;
            Name = "Target";
            Description = string.Empty;
            Code = string.Empty;
            Height = Length.Empty;

            DataSource = DataSourceFactory.Create(this);
        }

        protected Target(TargetConfig config) : this(config.Id)
        {
            Name = config.Name;
            Description = config.Description;
            Code = config.Code;
            Height = config.Height;
        }

        /// <summary>
        /// The Guid cast throws when the Id attribute is absent. Each missing child element keeps
        /// the default set by the id constructor.
        /// </summary>
        protected Target(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Name = (string)element.Element("Name") ?? Name;
            Description = (string)element.Element("Description") ?? Description;
            Code = (string)element.Element("Code") ?? Code;
            Height = (Length?)element.Element("Height") ?? Height;
        }

        public virtual XElement ToXElement(XName name)
        {
            return new XElement(name,
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description),
                new XElement("Code", Code),
                Height.ToXElement("Height"));
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string Code { get; set; }

        public Length Height { get; set; }

        public DataSource DataSource { get; private set; }

        public virtual void ApplyConfig(TargetConfig config)
        {
            Name = config.Name;
            Description = config.Description;
            Code = config.Code;
            Height = config.Height;
        }

        /// <summary>
        /// Always returns a base TargetConfig, so subclass fields such as a lever arm are not
        /// included.
        /// </summary>
        public TargetConfig GetConfig()
        {
            return new TargetConfig(Id)
            {
                Name = Name,
                Description = Description,
                Code = Code,
                Height = Height
            };
        }

        public bool Equals(Target other)
        {
            // Compares the five stored fields; DataSource is not part of equality.
            return Id == other.Id && Name == other.Name && Description == other.Description && Code == other.Code && Height == other.Height;
        }
    }
}
