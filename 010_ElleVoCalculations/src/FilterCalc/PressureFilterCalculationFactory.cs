/*
 * Exports a factory for filter calculations over single-valued pressure observations, built with
 * FilterCalc rather than the three-component variant. Both overloads assemble a FilterCalcConfig,
 * a data provider config and a FilterGateConfig. They then construct the calculation with a
 * pressure selector, Pressure.Invalid as the invalid value, and conversions to and from pascals.
 * The XElement overload reads each config from its own child element, DataProviderConfig and
 * GateConfig.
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
    internal class PressureFilterCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Pressure Filter Calculation";

        public string TypeDescription => "Smoothes pressure data.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);
            var dataProviderExConfig = new ObservationDataProviderExConfig<PressureObservation, Pressure>(t => (Pressure?)t)
            {
                SourceType = ObservationDataProviderSourceType.Observation
            };
            // New calculations get gate limits running from minus 100000 decibars up to
            // Pressure.Infinity.
            var gateConfig = new FilterGateConfig<Pressure>(t => (Pressure?)t)
            {
                Min = Pressure.FromDecibars(-100000d),
                Max = Pressure.Infinity
            };
            // The final lambda takes no source observation, so only t and the filtered pressure p
            // reach the new PressureObservation.
            return new FilterCalc<PressureObservation, Pressure>(config, dataProviderExConfig, new PressureStringConverter(), 
                t => t.Pressure, Pressure.Invalid, t => t.Pascals, Pressure.FromPascals, (t, p) => new PressureObservation(t, p), gateConfig);
        }

        public ICalculation CreateCalculation(XElement element)
        {
            if ((string)element.Attribute("Type") == TypeName)
            {
                var config = new FilterCalcConfig((Guid?)element.Element("Id") ?? Guid.Empty, TypeName);
                config.FromXElement(element);

                // Unlike the default path, SourceType is not assigned here and the gate gets no
                // Min or Max before loading, so these rest on the constructors and on what
                // FromXElement reads.
                var dataProviderExConfig = new ObservationDataProviderExConfig<PressureObservation, Pressure>(t => (Pressure?)t);
                dataProviderExConfig.FromXElement(element.Element("DataProviderConfig"));

                var gateConfig = new FilterGateConfig<Pressure>(t => (Pressure?)t);
                gateConfig.FromXElement(element.Element("GateConfig"));

                return new FilterCalc<PressureObservation, Pressure>(config, dataProviderExConfig, new PressureStringConverter(),
                    t => t.Pressure, Pressure.Invalid, t => t.Pascals, Pressure.FromPascals, (t, p) => new PressureObservation(t, p), gateConfig);
            }
            // A missing or non-matching Type attribute returns null, as in the other factories.
            return null;
        }
    }
}
