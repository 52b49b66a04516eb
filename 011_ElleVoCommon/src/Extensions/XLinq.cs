using System.Xml.Linq;

namespace ElleVo.Common.Extensions
{
    /// <summary>
    /// Reading and writing values of XML attributes and child elements. A missing attribute or
    /// element, or text that does not convert to the asked type, gives the default value.
    /// </summary>
    public static class XLinq
    {
        /// <summary>
        /// The attribute's text, or null when the element or the attribute is missing.
        /// </summary>
        public static string GetAttributeValue(this XElement element, XName name)
        {
            return element?.Attribute(name)?.Value;
        }

        public static T GetAttributeValue<T>(this XElement element, XName name)
        {
            return GetAttributeValue(element, name, default(T));
        }

        public static T GetAttributeValue<T>(this XElement element, XName name, T defaultValue)
        {
            var text = element?.Attribute(name)?.Value;
            return TextValueConverter.TryConvert(text, out T value) ? value : defaultValue;
        }

        /// <summary>
        /// The child element's text, or null when the element or the child is missing.
        /// </summary>
        public static string GetElementValue(this XElement element, XName name)
        {
            return element?.Element(name)?.Value;
        }

        public static T GetElementValue<T>(this XElement element, XName name)
        {
            return GetElementValue(element, name, default(T));
        }

        public static T GetElementValue<T>(this XElement element, XName name, T defaultValue)
        {
            var text = element?.Element(name)?.Value;
            return TextValueConverter.TryConvert(text, out T value) ? value : defaultValue;
        }

        /// <summary>
        /// Adds a child element holding value, unless value is null or empty, so that readers find
        /// no element for an empty string.
        /// </summary>
        public static void AddStringElement(this XElement element, XName name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                element.Add(new XElement(name, value));
            }
        }

        /// <summary>
        /// Adds an attribute holding value, unless value is null or empty.
        /// </summary>
        public static void AddStringAttribute(this XElement element, XName name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                element.Add(new XAttribute(name, value));
            }
        }
    }
}
