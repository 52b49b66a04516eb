using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Time;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// Provides the current UTC date time.
    /// </summary>
    public class CurrentDateTime : IDataProvider
    {
        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public CurrentDateTime()
        {
        }

        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        public CurrentDateTime(XElement xElement) : this()
        {
        }

        /// <inheritdoc/>
        public XElement ToXElement(XName name)
        {
            // The provider holds no state, so only its type and version are saved. The XML
            // constructor has nothing to read.
            return new XElement(name,
                new XAttribute("Type", GetType().Name),
                new XAttribute("Version", "1.0"));
        }

        /// <inheritdoc/>
        public string Name => "Current Date Time";

        /// <inheritdoc/>
        public string FullName => Name;

        /// <inheritdoc/>
        public object GetValue(TimeSpan? maxAge = default)
        {
            // The time is read afresh on each call. maxAge is ignored because the value is always
            // current.
            return TimeController.UtcNow;
        }
    }
}
