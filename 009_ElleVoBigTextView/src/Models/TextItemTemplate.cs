/*
 * Describes the entries of a text template (headers, labels, and property labels that carry a
 * path) and converts them to and from XML. Each template writes its runtime class name into a Type
 * attribute. The factory switches on that attribute to rebuild the matching class, so the class
 * names and the factory cases must stay in step.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.BigTextView.Models
{
    internal static class TextItemTemplateFactory
    {
        public static TextItemTemplate Create(XElement element)
        {
            // A missing attribute gives null here, which falls through to the default case.
            var type = (string)element.Attribute("Type");

            switch (type)
            {
                case "TextHeaderTemplate":
                    {
                        return new TextHeaderTemplate(element);
                    }
                case "TextLabelTemplate":
                    {
                        return new TextLabelTemplate(element);
                    }
                case "TextPropertyTemplate":
                    {
                        return new TextPropertyTemplate(element);
                    }

                default:
                    // An unknown or missing Type throws, using the type text as the parameter
                    // name. TextTemplate.FromXElement catches this and skips the entry.
                    throw new ArgumentOutOfRangeException(type);
            }
        }
    }

    internal abstract class TextItemTemplate
    {
        private const string DefaultLabel = "--";
        
        public TextItemTemplate()
        {
            Label = DefaultLabel;
        }

        /// <summary>
        /// With a null element, Label stays null, unlike the parameterless constructor, which sets
        /// "--".
        /// </summary>
        internal TextItemTemplate(XElement element)
        {
            if (element != null)
            {
                // A missing Label attribute falls back to "--".
                Label = (string)element.Attribute("Label") ?? DefaultLabel;
            }
        }

        public string Label { get; set; }

        public virtual XElement ToXElement(XName name)
        {
            // GetType().Name writes the concrete class name, such as "TextPropertyTemplate", which
            // is exactly what the factory expects on reload.
            return new XElement(name, 
                new XAttribute("Type", GetType().Name),
                new XAttribute("Label", Label));
        }
    }

    internal class TextHeaderTemplate : TextItemTemplate
    {
        public TextHeaderTemplate(string label)
        {
            Label = label;
        }

        internal TextHeaderTemplate(XElement element) : base(element)
        {
        }
    }

    internal class TextLabelTemplate : TextItemTemplate
    {
        public TextLabelTemplate(string label)
        {
            Label = label;
        }

        internal TextLabelTemplate(XElement element) : base(element)
        {
        }
    }

    internal class TextPropertyTemplate : TextLabelTemplate
    {
        public TextPropertyTemplate(string label, string path) : base(label)
        {
            Label = label;
            Path = path;
        }

        internal TextPropertyTemplate(XElement element) : base(element)
        {
            // Path is required: a missing attribute throws here, and the caller in TextTemplate
            // then skips that entry.
            Path = element.Attribute("Path").Value;
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // Path is appended after Type and Label. XAttribute rejects a null value, so Path must
            // be set before saving.
            element.Add(new XAttribute("Path", this.Path));
            return element;
        }

        public string Path { get; private set; }
    }
}
