/*
 * Builds outputs that push one property of incoming observations into holding registers. The
 * factory closes the generic output type over the observation type and the property type at
 * runtime. Each output compiles a getter for the chosen property and gets a converter for the
 * chosen unit. When an observation arrives, it reads the value, converts it, multiplies it by
 * Scale and writes it at StartingRegister. Writes happen only after Load has supplied a writer;
 * observations that arrive before that are dropped.
 */
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Reflection;

namespace ElleVo.IO.Modbus.Models
{
    internal static class ModbusDataSourceOutputRegisterFactory
    {
        public static ModbusHoldingRegisterOutputDataSource<T, U> Create<T, U>(
            HoldingRegisterOutputConfig config,
            DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit)
            where T : Observation
        {
            var genericType = new[]
            {
                   typeof(T),
                    typeof(U)
            };
            // Activator picks the constructor that matches the four arguments. The "as" cast
            // yields null if the created object is not of the requested closed type.
            return Activator.CreateInstance(
                typeof(ModbusHoldingRegisterOutputDataSource<,>).MakeGenericType(genericType), config, dataSource, propertyInfo, unit) as ModbusHoldingRegisterOutputDataSource<T, U>;
        }
    }

    internal class ModbusHoldingRegisterOutputDataSource<T, U> : ModbusHoldingRegisterOutputDataSource
        where T : Observation
    {
        private readonly DataSource<T> dataSource;
        private readonly ObservationObserver<T> observationObserver;
        /// <summary>
        /// A typed getter for the configured property, built once so that each observation avoids
        /// reflection.
        /// </summary>
        private readonly Func<T, U> valueSelector;
        /// <summary>
        /// Turns the property value into a double in the configured unit.
        /// </summary>
        private readonly Func<U, double> unitConverter;

        public ModbusHoldingRegisterOutputDataSource(
            HoldingRegisterOutputConfig config,
            DataSource<T> dataSource, PropertyInfo propertyInfo, Unit unit) : base(config)
        {
            this.dataSource = dataSource;
            valueSelector = MethodInfoToFunc.BuildGetAccessor<T, U>(propertyInfo.GetGetMethod());
            unitConverter = Common.Units.UnitConverter.GetUnitConverter<U>(unit);

            ObservationObserver.Update(ref observationObserver,
                dataSource, OnObservation);
        }

        /// <summary>
        /// The writer is stored before the observer is loaded, so even the first observation
        /// delivered after loading has somewhere to go.
        /// </summary>
        public override void Load(IModbusWrite modbusWrite)
        {
            base.Load(modbusWrite);
            observationObserver?.Load();
        }

        public override void Unload()
        {
            observationObserver?.Unload();
        }

        protected void OnObservation(object sender, T observation)
        {
            if (ModbusWrite is null || observation is null)
            {
                return;
            }

            // For example, a converted value of 12.5 with a Scale of 100 is written as 1250,
            // encoded as the configured data type.
            var epochFilterValue = unitConverter(valueSelector(observation));
            ModbusWrite.WriteToHoldingRegister(epochFilterValue * Config.Scale, StartingRegister, Config.ValueDataType);
        }
    }
}
