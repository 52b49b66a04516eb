/*
 * Builds force-smoothing calculations for the host, either new from an id or rebuilt from saved
 * XML. Both paths assemble the same three pieces: a FilterCalcConfig, a data provider config that
 * reads ForceObservation values as Force, and a gate config for Force. They hand these to
 * FilterCalc along with lambdas that read Force from an observation, convert it to and from
 * newtons, and wrap each filtered value in a new ForceObservation.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.ComponentModel.Composition;

namespace ElleVo.Calculations.FilterCalc
{
    /// <summary>
    /// Exported as ICalculationFactory, so a MEF composition container can discover this factory
    /// alongside the other calculation factories.
    /// </summary>
    [Export(typeof(ICalculationFactory))]
    class ForceFilterCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Force Filter Calculation";

        public string TypeDescription => "Smoothes force data.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, String defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);

            var dpConfig = new ObservationDataProviderExConfig<ForceObservation, Force>(x => (Force)x); // Read from...
            dpConfig.SourceType = ObservationDataProviderSourceType.Observation; // Store into... otherwise defaults to recieved input

            // Min and Max start at negative and positive infinity, so a newly created gate has no
            // finite bounds.
            var gateConfig = new FilterGateConfig<Force>(x => (Force)x) { Min = Force.NegativeInfinity, Max = Force.PositiveInfinity }; // Binding to basic filter settings
            return new FilterCalc<ForceObservation, Force>(config, dpConfig, new ForceStringConverter(),
                t => t.Force, Force.Invalid, // Get the filtered value
                t => t.Newtons, Force.FromNewton, // Get the raw value
                (time, p) => new ForceObservation(time, p), // Translivate
                gateConfig);
        }
        
        public ICalculation CreateCalculation(System.Xml.Linq.XElement element)
        {
            // A missing Type attribute casts to null and fails this match. Any other type name
            // also falls through to null, which leaves the element for another factory.
            if((string)element.Attribute("Type") == TypeName)
            {
                // The explicit cast turns a missing Id element into a null Guid?, which then falls
                // back to Guid.Empty.
                var config = new FilterCalcConfig((Guid?)element.Element("Id") ?? Guid.Empty, TypeName);
                config.FromXElement(element);
                var dpConfig = new ObservationDataProviderExConfig<ForceObservation, Force>(x => (Force)x);
                dpConfig.FromXElement(element.Element("DataProviderConfig")); // Read from XML
                var gateConfig = new FilterGateConfig<Force>(x => (Force)x);
                gateConfig.FromXElement(element.Element("GateConfig")); // Read from XML
                return new FilterCalc<ForceObservation, Force>(config, dpConfig, new ForceStringConverter(),
                    t => t.Force, Force.Invalid, // Get the filtered value
                    t => t.Newtons, Force.FromNewton, // Get the raw value
                    (time, p) => new ForceObservation(time, p), // Translivate
                    gateConfig);
            }
            return null;
        }

    }
}
