using System;
using System.Xml.Linq;

namespace ElleVo.IO.ConfigurableOutput.Models
{
    /// <summary>
    /// A factory for creating instances of the different data provider types.
    /// </summary>
    public static class DataProviderFactory
    {
        /// <summary>
        /// Creates a new instance from XML.
        /// </summary>
        /// <param name="xElement">The Xml element to use.</param>
        /// <returns>The new instance.</returns>
        public static IDataProvider Create(XElement xElement)
        {
            // A missing "Type" attribute throws a NullReferenceException.
            var type = xElement.Attribute("Type").Value;

            // The comparison uses typeof(...).Name, the same value ToXElement writes through
            // GetType().Name, so renaming a class keeps save and load consistent.
            if (type == typeof(CustomString).Name)
                return new CustomString(xElement);

            if (type == typeof(CurrentDateTime).Name)
                return new CurrentDateTime(xElement);

            if (type == typeof(RealTimeProperty).Name)
                return new RealTimeProperty(xElement);

            // Any other name throws, so an unknown provider cannot be loaded silently.
            throw new ArgumentOutOfRangeException(type);
        }
    }
}
