/*
 * Holds a named data source with a Guid identity and an ordered list of field definition Guids,
 * and converts it to and from XML. The XElement constructor reads the Id and Name attributes and
 * the repeated FieldDefinitionId children. ToXElement writes the same shape back, so a round trip
 * keeps the id, the name and the order of field ids.
 */
using ElleVo.Common.Extensions;
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableInput
{
    public class ConfigurableDataSource
    {
        public ConfigurableDataSource()
        {
            Id = Guid.NewGuid();
            Name = "<No Name>";
            FieldDefinitionIds = new List<Guid>();
        }

        public ConfigurableDataSource(XElement element)
        {
            var idString = element.GetAttributeValue<string>(System.Xml.Linq.XName.Get("Id"));
            // A missing or empty Id gets a fresh Guid, so repeated loads of such XML give
            // different ids; a malformed value makes Guid.Parse throw.
            if (!string.IsNullOrEmpty(idString))
            {
                Id = Guid.Parse(idString);
            }
            else
            {
                Id = Guid.NewGuid();
            }
            Name = element.GetAttributeValue<string>(System.Xml.Linq.XName.Get("Name"), "<No Name>");

            FieldDefinitionIds = new List<Guid>();

            var idElements = element.Elements(System.Xml.Linq.XName.Get("FieldDefinitionId"));
            foreach (var idElement in idElements)
            {
                var field = idElement.Value;
                // Each child's text must parse as a Guid, otherwise the exception stops the whole
                // load.
                FieldDefinitionIds.Add(Guid.Parse(field));
            }
        }

        public System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName xName)
        {
            var element = new System.Xml.Linq.XElement(xName, new System.Xml.Linq.XAttribute(System.Xml.Linq.XName.Get("Id"),
                    Id),
                new System.Xml.Linq.XAttribute(System.Xml.Linq.XName.Get("Name"), Name));
            foreach (var fieldDefId in FieldDefinitionIds)
            {
                element.Add(new XElement(System.Xml.Linq.XName.Get("FieldDefinitionId"), fieldDefId));
            }
            return element;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<Guid> FieldDefinitionIds { get; set; }
    }
}
