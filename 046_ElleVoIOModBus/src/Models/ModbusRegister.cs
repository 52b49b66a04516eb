/*
 * Abstract base for a register described by an id, name, description, start register and scale. In
 * its XML form, Id, StartingRegister and Scale are attributes, Name and Description are child
 * elements, and a Version attribute of "1.0" is included.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.Modbus.Models
{
    internal abstract class ModbusRegister : IUniqueName
    {
        protected ModbusRegister(Guid id)
        {
            Id = id;
            Name = "New Register";
            Description = string.Empty;
            StartingRegister = 0;
            Scale = 1.0;
        }

        /// <summary>
        /// The Id attribute is required, because the Guid cast throws without it. Description
        /// becomes null when its element is absent.
        /// </summary>
        protected ModbusRegister(XElement element) : this((Guid)element.Attribute("Id"))
        {
            Name = element.GetElementValue("Name", "n/a");
            Description = (string)element.Element("Description");
            // A missing start register or scale falls back to 0 or 1.0.
            StartingRegister = element.GetAttributeValue("StartingRegister", 0);
            Scale = element.GetAttributeValue("Scale", 1.0);
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Version", "1.0"),
                new XAttribute("Id", Id),
                new XElement("Name", Name),
                new XElement("Description", Description));
            element.Add(new XAttribute("StartingRegister", StartingRegister));
            element.Add(new XAttribute("Scale", Scale));
            return element;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int StartingRegister { get; set; }
        public double Scale { get; set; }
    }
}
