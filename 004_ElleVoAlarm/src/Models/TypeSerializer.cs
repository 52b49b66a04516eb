using System;
using System.Xml.Linq;

namespace ElleVo.Alarm.Models
{
    /// <summary>
    /// Writes a type as an attribute ("Full.Name, Assembly") and reads it back; a missing attribute
    /// or a type that cannot be found reads as null.
    /// </summary>
    internal static class TypeSerializer
    {
        public static XAttribute ToXAttribute(XName name, Type type)
        {
            return new XAttribute(name, type.FullName + ", " + type.Assembly.GetName().Name);
        }

        public static Type FromXAttribute(XAttribute attribute)
        {
            if (attribute == null || string.IsNullOrEmpty(attribute.Value))
                return null;

            return Type.GetType(attribute.Value, false);
        }
    }
}
