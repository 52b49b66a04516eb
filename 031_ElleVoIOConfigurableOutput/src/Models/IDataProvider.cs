using System;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// A source of one value for an output field: a live observation property, the clock, or a
    /// fixed text.
    /// </summary>
    public interface IDataProvider
    {
        string Name { get; }

        string FullName { get; }

        /// <summary>
        /// The current value, or null when there is none or it is older than maxAge.
        /// </summary>
        object GetValue(TimeSpan? maxAge = null);

        XElement ToXElement(XName name);
    }
}
