/*
 * Builds heave-smoothing calculations, either new from an id or restored from XML, with heave held
 * as Length. FilterCalc gets lambdas that take Heave from a HeaveObservation, express it in metres
 * as the raw number, rebuild a Length with FromMetres, and wrap each result in a new
 * HeaveObservation. A DistanceStringConverter handles the text form. The two paths differ only in
 * where the three configs get their settings.
 */
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.ComponentModel.Composition;

namespace ElleVo.Calculations.FilterCalc
{
    [Export(typeof(ICalculationFactory))]
    class HeaveFilterCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Heave Filter Calculation";

        public string TypeDescription => "Smoothes heave data.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, String defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);

            var dpConfig = new ObservationDataProviderExConfig<HeaveObservation, Length>(x => (Length)x); // Read from...
            dpConfig.SourceType = ObservationDataProviderSourceType.Observation; // Store into... otherwise defaults to recieved input

            var gateConfig = new FilterGateConfig<Length>(x => (Length)x) { Min = Length.NegativeInfinity, Max = Length.PositiveInfinity }; // Binding to basic filter settings
            return new FilterCalc<HeaveObservation, Length>(config, dpConfig, new DistanceStringConverter(),
                t => t.Heave, Length.Invalid, // Get the filtered value
                t => t.Metres, Length.FromMetres, // Get the raw value
                (time, p) => new HeaveObservation(time, p),// Translivate
                gateConfig);
        }

        public ICalculation CreateCalculation(System.Xml.Linq.XElement element)
        {
            // Only elements whose Type attribute equals this factory's TypeName are handled; a
            // missing attribute casts to null and never matches.
            if ((string)element.Attribute("Type") == TypeName)
            {
                // Falls back to Guid.Empty when the Id element is absent.
                var config = new FilterCalcConfig((Guid?)element.Element("Id") ?? Guid.Empty, TypeName);
                config.FromXElement(element);
                var dpConfig = new ObservationDataProviderExConfig<HeaveObservation, Length>(x => (Length)x);
                dpConfig.FromXElement(element.Element("DataProviderConfig")); // Read from XML
                var gateConfig = new FilterGateConfig<Length>(x => (Length)x);
                // Gate bounds here come only from the GateConfig child element; the infinite Min
                // and Max assigned in the other overload are not set on this path.
                gateConfig.FromXElement(element.Element("GateConfig")); // Read from XML
                return new FilterCalc<HeaveObservation, Length>(config, dpConfig, new DistanceStringConverter(),
                t => t.Heave, Length.Invalid, // Get the filtered value
                t => t.Metres, Length.FromMetres, // Get the raw value
                (time, p) => new HeaveObservation(time, p),// Translivate
                gateConfig);
            }
            // Returning null signals that the element belongs to another calculation type.
            return null;
        }

    }
}
