using System;

namespace ElleVo.Common.Observations
{
    /// <summary>
    /// Marks a static class whose Create(XElement) reads the XML elements of the given name into the given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class XmlNamedSerializerAttribute : Attribute
    {
        public XmlNamedSerializerAttribute(string elementName, Type type)
        {
        }
    }
}
