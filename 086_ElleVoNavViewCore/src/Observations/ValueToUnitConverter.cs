/*
 * Works in the opposite direction to UnitToValue: it reads a double from IDoubleData and builds a
 * typed unit value for a given unit, exposing it as IPropertyProvider<T>. The factory closes the
 * generic type by reflection from an explicit property type.
 */
using System;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public static class ValueToUnitConverterFactory
    {
        public static IValueToUnitConverter Create(IDoubleData propertySource, Type propertyType, Unit unit)
        {
            var converterType = typeof(ValueToUnitConverter<>).MakeGenericType(propertyType);
            // The Activator arguments must match the generic constructor's order of source, unit.
            return Activator.CreateInstance(converterType, propertySource, unit) as IValueToUnitConverter;
        }
    }

    public abstract class ValueToUnitConverter : IValueToUnitConverter
    {
        protected ValueToUnitConverter(IDoubleData propertySource)
        {
            PropertySource = propertySource;
        }

        public IDoubleData PropertySource { get; }

        public Unit Unit { get; protected set; }

        public abstract Type PropertyType { get; }

        public abstract void UpdateUnits(Unit unit);
    }


    public sealed class ValueToUnitConverter<TU> : ValueToUnitConverter, IPropertyProvider<TU>
    {
        private Func<double, TU> valueToUnitConverter;

        public ValueToUnitConverter(IDoubleData propertySource, Unit unit) : base(propertySource)
        {
            UpdateUnits(unit);
        }
        public TU CurrentProperty
        {
            get
            {
                if (valueToUnitConverter == null)
                {
                    return default(TU);
                }
                // The source value is read fresh on every access; nothing is cached.
                return valueToUnitConverter(PropertySource.CurrentValue);
            }
        }

        public override Type PropertyType => typeof(TU);
        /// <summary>
        /// If no value converter exists for the unit, every read yields default(TU), unlike
        /// UnitToUnitConverter, which passes values through unchanged.
        /// </summary>
        public override void UpdateUnits(Unit unit)
        {
            this.Unit = unit;
            valueToUnitConverter = UnitConverter.GetValueConverter<TU>(Unit);
            if (valueToUnitConverter == null)
            {
                valueToUnitConverter = (o) => default(TU);
            }
        }
    }
}
