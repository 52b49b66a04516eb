/*
 * Turns a typed property provider into a plain double using the converter for the provider's unit,
 * and keeps a display name that is saved to XML. The factory uses reflection to build
 * UnitToValue<T> for the provider's runtime property type.
 */
using System;
using System.ComponentModel;
using System.Xml.Linq;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public static class UnitToValueFactory
    {
        /// <summary>
        /// The id is always new; only DisplayName is restored from the element.
        /// </summary>
        public static IUnitToValue Create(XElement element, IPropertyProvider propertyProvider)
        {
            var converter = Create(Guid.NewGuid(), propertyProvider);
            converter.FromXElement(element);
            return converter;
        }

        public static IUnitToValue Create(Guid id, IPropertyProvider propertySource)
        {
            var type = typeof(UnitToValue<>).MakeGenericType(propertySource.PropertyType);
            return Activator.CreateInstance(type, propertySource, id) as IUnitToValue;
        }
    }

    public abstract class UnitToValue : IUnitToValue
    {
        private readonly IPropertyProvider propertySource;
        public event EventHandler<EventArgs> ConfigChanged;

        protected UnitToValue(IPropertyProvider propertySource)
        {
            Id = Guid.NewGuid();
            this.propertySource = propertySource;
        }

        public virtual XElement ToXElement(XName name)
        {
            var element = new XElement(name);
            element.Add(new XElement("DisplayName", this.DisplayName));
            return element;
        }

        public virtual void FromXElement(XElement element)
        {
            if (element == null)
            {
                return;
            }
            DisplayName = element.GetElementValue("DisplayName");
        }

        public Guid Id { get; protected set; }

        public IPropertyProvider PropertySource => propertySource;

        public string DisplayName { get; set; }

        public abstract double CurrentValue { get; }

        public abstract void Initialize();
        public abstract void Cleanup();

        public void NotifyConfigChanged()
        {
            this.ConfigChanged?.Invoke(this, EventArgs.Empty);
        }
    }


    public sealed class UnitToValue<TU> : UnitToValue
    {
        private Func<TU, double> doubleConverter;

        public UnitToValue(IPropertyProvider propertySource, Guid id) : base(propertySource)
        {
            Id = id;
            PropertyProviderTU = (IPropertyProvider<TU>) propertySource;
            // The converter is fixed from the provider's Unit at construction, so a later unit
            // change on the provider is not reflected.
            this.doubleConverter = UnitConverter.GetUnitConverter<TU>(PropertyProviderTU.Unit);
        }
        public IPropertyProvider<TU> PropertyProviderTU { get; }

        /// <summary>
        /// A null current property gives NaN rather than 0, so callers can tell that no value
        /// exists.
        /// </summary>
        public override double CurrentValue
        {
            get
            {
                if (PropertyProviderTU.CurrentProperty != null)
                {
                    return doubleConverter(PropertyProviderTU.CurrentProperty);
                }
                return double.NaN;
            }
        }

        public event EventHandler<EventArgs<string>> NewString;

        private void NotifyNewString(string text)
        {
            this.NewString?.Invoke(this, (EventArgs<string>)text);
        }
        public override void Initialize()
        {

        }

        public override void Cleanup()
        {
        }
    }
}
