/*
 * Turns a saved config into a live output. It finds the data source by id, the property by name,
 * and the unit by name, falling back to the property's first unit. Any failure yields a
 * placeholder that keeps the config, so it is neither lost nor rejected. The second Create closes
 * the generic factory method over the runtime observation and property types.
 */
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.Reflection;

namespace ElleVo.IO.Modbus.Models
{
    internal static class ModbusOutputRegisterFactory
    {
        public static ModbusHoldingRegisterOutput Create(HoldingRegisterOutputConfig config)
        {
            // The catch takes every failure, including a missing source or property, an empty unit
            // list in First, and reflection errors.
            try
            {
                var dataSource = RealTimeObservationService.Instance.FirstOrDefault(i => i.Id == config.DataSourceId);
                if (dataSource is null)
                {
                    throw new ArgumentException("Data source not found");
                }

                var propertyInfo = dataSource.ObservationType.GetProperties().FirstOrDefault(i => i.Name == config.PropertyName);
                if (propertyInfo == default)
                {
                    throw new ArgumentException("Property not found");
                }

                var units = ModbusHoldingRegisterOutputDataSource.GetUnits(propertyInfo.PropertyType);
                // An unknown or empty unit name falls back to the first unit offered for the
                // property's type.
                var unit = units.FirstOrDefault(i => i.Name == config.UnitName) ?? units.First();

                return Create(config, dataSource, propertyInfo, unit);
            }
            catch
            {
                return new PlaceHolderModbusHoldingRegisterOutputDataSource(config);
            }
        }

        public static ModbusHoldingRegisterOutputDataSource Create(HoldingRegisterOutputConfig config,
            DataSource dataSource, PropertyInfo propertyInfo, Common.Units.Unit unit)
        {
            // Looks up the factory's Create by name and closes it over the runtime types, since
            // they are not known at compile time.
            return typeof(ModbusDataSourceOutputRegisterFactory).GetMethod("Create")
                .MakeGenericMethod(dataSource.ObservationType, propertyInfo.PropertyType)
                .Invoke(null, new object[] { config, dataSource, propertyInfo, unit }) as ModbusHoldingRegisterOutputDataSource;
        }
    }
}
