using ElleVo.Common.Time;
using System;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Returns a custom string value.
    /// </summary>
    public class CustomString : IDataProvider
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public CustomString()
        {
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public CustomString(XElement xElement)
        {
            // A missing element casts to null. An element saved empty reads back as an empty
            // string, not null.
            StringValue = (string)xElement.Element(nameof(StringValue));
        }

        /// <inheritdoc/>
        public XElement ToXElement(XName name)
        {
            var element = new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));

            // A null StringValue is written as an empty element, so after reloading it becomes "".
            element.Add(new XElement(nameof(StringValue), StringValue));
            return element;
        }

        /// <inheritdoc/>
        public string Name => "Custom String";

        /// <inheritdoc/>
        public string FullName => Name;

        /// <summary>
        /// The current value of the string.
        /// </summary>
        public string StringValue { get; set; }

        /// <inheritdoc/>
        public object GetValue(TimeSpan? maxAge = default)
        {
            // maxAge is ignored, so a fixed text never counts as stale.
            return StringValue;
        }
    }
}
