/*
 * Settings for mapping one typed property: a source id, property name, field type and source kind,
 * written to and read from XML by subclasses. The generic ObsPropertyMapConfig<T> is made by
 * reflection, either as a copy of another config or from an XML element.
 */
using System;
using System.Runtime.Remoting;
using System.Xml.Linq;
using ElleVo.Common;

namespace ElleVo.NavViewCore.DataToObs.Models
{
    public abstract class ObsPropertyMapConfigBase
    {
        public Guid Source { get; set; }

        public abstract XElement ToXElement(XName name);

        public abstract void FromXElement(XElement element);

        /// <summary>
        /// Copies a config by building ObsPropertyMapConfig&lt;T&gt; for other's Type and passing
        /// other to that type's constructor.
        /// </summary>
        public static ObsPropertyMapConfigBase Create(ObsPropertyMapConfigBase other) =>
            (ObsPropertyMapConfigBase) Activator.CreateInstance(
                typeof(ObsPropertyMapConfig<>).MakeGenericType(other.Type), other);

        public static ObsPropertyMapConfigBase Create(XElement element)
        {
            var createType = typeof(ObsPropertyMapConfig<>);
            // The Type child element must hold a name Type.GetType can resolve. The instance is
            // created empty and then filled by FromXElement.
            var type = Type.GetType(element.Element("Type").Value);

            var result = (ObsPropertyMapConfigBase)Activator.CreateInstance(
                createType.MakeGenericType(type));

            result.FromXElement(element);
            return result;
        }

        public abstract object DefaultItem { get; }

        public abstract Type Type { get; }

        public string PropertyName { get; set; }

        public FieldType FieldType { get; set; }

        public ObsPropertyMapSourceType SourceType { get; set; }
    }
}
