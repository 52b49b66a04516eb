/*
 * Holds one named text template: an Id, an optional item type, and an ordered list of item
 * templates, with an XML round trip. ToXElement writes the type by its assembly-qualified name and
 * writes each entry under ItemTemplates. FromXElement reads them back through
 * TextItemTemplateFactory. Entries that throw during saving or loading are skipped silently, so a
 * saved file may hold fewer entries than the list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;

namespace ElleVo.BigTextView.Models
{
    class TextTemplate : IUniqueName, IXSerializable
    {
        public TextTemplate()
        {
            Name = "Template";
            Id = Guid.NewGuid();
            Description = string.Empty;
            ItemTemplates = new List<TextItemTemplate>();
        }

        /// <summary>
        /// Runs the defaults first, so ItemTemplates exists and Name, Description and Id all have
        /// values before the element overwrites them.
        /// </summary>
        public TextTemplate(XElement element)
            : this()
        {
            FromXElement(element);
        }

        public Guid Id { get; private set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public Type TextItemType { get; set; }
        public List<TextItemTemplate> ItemTemplates { get; set; }

        public void AddItem(TextItemTemplate itemToAdd)
        {
            ItemTemplates.Add(itemToAdd);
        }

        public void RemoveItem(TextItemTemplate itemToRemove)
        {
            ItemTemplates.Remove(itemToRemove);
        }

        public void ClearTemplateItems()
        {
            ItemTemplates.Clear();
        }

        public XElement ToXElement(XName name)
        {
            var item = new XElement(name, 
                new XAttribute("Name", Name), 
                new XAttribute("Description", Description),
                new XAttribute("Id", Id));

            if (TextItemType != null)
            {
                // The assembly-qualified name lets Type.GetType resolve the type on load even when
                // it lives outside this assembly.
                item.Add(new XAttribute("TextItemType", TextItemType.AssemblyQualifiedName));
            }

            var xitems = new XElement("ItemTemplates");
            foreach (var textItem in ItemTemplates)
            {
                try
                {
                    // An entry whose ToXElement throws, such as a property template with a null
                    // Path, is left out of the output.
                    xitems.Add(textItem.ToXElement("ItemTemplate"));
                }
                catch
                {
                }
            }

            item.Add(xitems);
            return item;
        }

        public void FromXElement(XElement element)
        {
            // Id is required: the Guid cast throws when the attribute is missing.
            Id = (Guid)element.Attribute("Id");
            Name = element.GetAttributeValue<string>("Name");
            Description = element.GetAttributeValue<string>("Description");

            var xTextItemType = element.Attribute("TextItemType");
            if (xTextItemType != null)
            {
                // Type.GetType returns null when the name cannot be resolved, which leaves
                // TextItemType null.
                TextItemType = Type.GetType((string)xTextItemType);
            }

            var xitems = element.Element("ItemTemplates");
            if (xitems != null)
            {
                // Entries are appended to the existing list, so calling FromXElement twice
                // duplicates them.
                foreach (var item in xitems.Elements("ItemTemplate"))
                {
                    try
                    {
                        var textItem = TextItemTemplateFactory.Create(item);
                        if (textItem != null)
                        {
                            ItemTemplates.Add(textItem);
                        }
                    }
                    catch { }
                }
            }
        }
    }
}
