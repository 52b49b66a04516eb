/*
 * Builds formatters by closing the generic UnitToStringFormatter<> over the property source's
 * PropertyType and calling its (propertySource, id, format) constructor through reflection. The
 * XML overload takes Format from the element, null when absent, and assigns a fresh Guid rather
 * than any stored one before FromXElement restores the rest.
 */
using System;
using System.Xml.Linq;

namespace ElleVo.NavViewCore.Observations
{
    public static class UnitToStringFormatterFactory
    {
        public static IUnitToStringFormatter Create(XElement element, IPropertyProvider propertyProvider)
        {
            var format = (string)element.Element("Format");

            var formatter = Create(Guid.NewGuid(), propertyProvider, format);

            formatter.FromXElement(element);

            return formatter;
        }

        public static IUnitToStringFormatter Create(Guid id, IPropertyProvider propertySource, string format)
        {
            var generic = typeof(UnitToStringFormatter<>);

            var type = generic.MakeGenericType(propertySource.PropertyType);

            var instance = Activator.CreateInstance(type, propertySource, id, format);

            return instance as IUnitToStringFormatter;
        }
    }
}
