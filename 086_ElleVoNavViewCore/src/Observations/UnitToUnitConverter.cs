/*
 * Re-expresses a property provider's current value in a chosen unit. The factory uses reflection
 * to build UnitToUnitConverter<T> for the provider's runtime property type, either directly or
 * from XML that names the unit. The generic converter reads the wrapped provider on every access,
 * applies the conversion function looked up for the unit, and exposes the result as
 * IPropertyProvider<T>.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public static class UnitToUnitConverterFactory
    {
        public static IUnitToUnitConverter Create(XElement element, IPropertyProvider propertyProvider)
        {
            // First throws InvalidOperationException when no unit of the stored name exists for
            // the property type. The id is always new rather than read from the XML.
            var unitName = (string) element.Element("UnitName");
            var unit = UnitConverter.GetUnits(propertyProvider.PropertyType)
                .First(i => i.Name == unitName);
            var converter = Create(Guid.NewGuid(), propertyProvider, unit);
            converter.FromXElement(element);
            return converter;
        }
        /// <summary>
        /// The Activator arguments must match the generic constructor's order of source, id, unit.
        /// A provider that is not IPropertyProvider&lt;T&gt; fails the cast inside the constructor,
        /// which surfaces as a TargetInvocationException.
        /// </summary>
        public static IUnitToUnitConverter Create(Guid id, IPropertyProvider propertySource, Unit unit)
        {
            var type = typeof(UnitToUnitConverter<>).MakeGenericType(propertySource.PropertyType);
            return Activator.CreateInstance(type, propertySource, id, unit) as IUnitToUnitConverter;
        }
    }

    public abstract class UnitToUnitConverter : IUnitToUnitConverter
    {
        public event EventHandler<EventArgs> ConfigChanged;

        /// <summary>
        /// The id set here is overwritten by the generic subclass constructor.
        /// </summary>
        protected UnitToUnitConverter(IPropertyProvider propertySource)
        {
            Id = Guid.NewGuid();
            PropertySource = propertySource;
        }

        /// <summary>
        /// UnitName is written only when Unit is set, yet Create(XElement) needs it to find the
        /// unit.
        /// </summary>
        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            if( Unit != null)
            {
                element.Add(new XElement("UnitName", Unit.Name));
            }
            return element;
        }

        public virtual void FromXElement(XElement element) { }

        public Guid Id { get; protected set; }

        public IPropertyProvider PropertySource { get; }

        public Unit Unit { get; protected set; }

        public abstract Type PropertyType { get; }

        public abstract void Initialize();
        public abstract void Cleanup();

        public void NotifyConfigChanged()
        {
            this.ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
        public abstract void UpdateUnits(Unit unit);
    }


    public sealed class UnitToUnitConverter<TU> : UnitToUnitConverter, IPropertyProvider<TU>
    {
        private Func<TU, TU> unitConverter;

        public UnitToUnitConverter(IPropertyProvider propertySource, Guid id, Unit unit) : base(propertySource)
        {
            Id = id;
            PropertyProviderTU = (IPropertyProvider<TU>) propertySource;
            UpdateUnits(unit);
        }
        public IPropertyProvider<TU> PropertyProviderTU { get; }

        /// <summary>
        /// Converts on every read. When TU is a value type, the null check can never match.
        /// </summary>
        public TU CurrentProperty
        {
            get
            {
                if (PropertyProviderTU.CurrentProperty != null)
                {
                    return unitConverter(PropertyProviderTU.CurrentProperty);
                }
                return default(TU);
            }
        }

        public override Type PropertyType => typeof(TU);

        public override void Initialize()
        {

        }

        public override void Cleanup()
        {
            
        }

        /// <summary>
        /// If no converter exists for the unit, values pass through unchanged while Unit still
        /// reports the new unit.
        /// </summary>
        public override void UpdateUnits(Unit unit)
        {
            this.Unit = unit;
            unitConverter = UnitUnitConverter.GetUnitConverter<TU>(unit);
            if (unitConverter == null)
            {
                unitConverter = (o) => o;
            }
        }
    }
}
