/*
 * Registers, through a MEF export, a factory that builds filter calculations over linear velocity
 * observations, with one accessor set for each of the X, Y and Z components. Both
 * CreateCalculation overloads build a FilterCalcConfig and a three-component data provider config
 * set to the Observation source. Each then hands both configs to Create, which wires the per-axis
 * accessors and rebuilds the output observation. The XElement overload first restores both configs
 * from saved XML.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;

namespace ElleVo.Calculations.FilterCalc
{
    [Export(typeof(ICalculationFactory))]
    internal class LinearVelocityCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Linear Velocity Filter Calculation";

        public string TypeDescription => "Smoothes Linear Velocity data.";

        public string LicenseGroup => string.Empty;

        /// <summary>
        /// The arguments come in three axis groups, X, Y then Z, with a SpeedStringConverter before
        /// each group. Each group has a component selector, Speed.Invalid as the invalid value, and
        /// lambdas converting to and from metres per second. The final lambda builds the output
        /// from t, the three axis values and the ReferenceFrame of the source observation o, so the
        /// frame is carried over unchanged.
        /// </summary>
        private static FilterCalc3<LinearVelocityObservation, Speed, Speed, Speed> Create(FilterCalcConfig config, ObservationDataProviderEx3Config<LinearVelocityObservation, Speed, Speed, Speed> dataProviderExConfig)
        {
            return new FilterCalc3<LinearVelocityObservation, Speed, Speed, Speed>(config, dataProviderExConfig,
                new SpeedStringConverter(),
                t => t.XVelocity, Speed.Invalid, t => t.MetresPerSecond, Speed.FromMetersPerSecond, new SpeedStringConverter(),
                t => t.YVelocity, Speed.Invalid, t => t.MetresPerSecond, Speed.FromMetersPerSecond, new SpeedStringConverter(),
                t => t.ZVelocity, Speed.Invalid, t => t.MetresPerSecond, Speed.FromMetersPerSecond,
                (t, x, y, z, o) => new LinearVelocityObservation(t, o.ReferenceFrame, x, y, z));
        }

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);
            // Each of the three lambdas lifts a Speed component to Speed? for the data provider
            // config, one per axis.
            var dataProviderExConfig = new ObservationDataProviderEx3Config<LinearVelocityObservation, Speed, Speed, Speed>(t => (Speed?)t, t => (Speed?)t, t => (Speed?)t)
            {
                SourceType = ObservationDataProviderSourceType.Observation
            };
            return Create(config, dataProviderExConfig);
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // If the Type attribute is absent or names another calculation, the string cast gives
            // null or a different name, and this overload returns null instead of throwing.
            if ((string)element.Attribute("Type") == TypeName)
            {
                // A missing Id element casts to a null Guid?, so the calculation falls back to
                // Guid.Empty.
                var config = new FilterCalcConfig((Guid?)element.Element("Id") ?? Guid.Empty, TypeName);
                config.FromXElement(element);

                var dataProviderExConfig = new ObservationDataProviderEx3Config<LinearVelocityObservation, Speed, Speed, Speed>(t => (Speed?)t, t => (Speed?)t, t => (Speed?)t)
                {
                    SourceType = ObservationDataProviderSourceType.Observation
                };
                // The Observation source type is set before reading the saved data provider settings.
                dataProviderExConfig.FromXElement(element.Element("DataProviderConfig"));

                return Create(config, dataProviderExConfig);
            }
            return null;
        }
    }
}
