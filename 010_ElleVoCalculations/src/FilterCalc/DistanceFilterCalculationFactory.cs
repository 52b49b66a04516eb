/*
 * Exported through MEF as an ICalculationFactory, this builds a FilterCalc that smooths
 * DistanceObservation data held as Length values. A calculation is either created fresh with
 * default settings or rebuilt from saved XML. Both paths hand FilterCalc the same converter and
 * delegates, so only the three configuration objects differ between a new and a restored
 * calculation.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using ElleVo.Common.ViewModel;
using ElleVo.Framework;
using ElleVo.Modules.Explorer.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.FilterCalc
{
    [Export(typeof(ICalculationFactory))]
    internal class DistanceFilterCalculationFactory : ICalculationFactory
    {
        #region Properties

        public string TypeName => "Distance Filter Calculation";

        public string TypeDescription => "Smoothes distance data.";

        public string LicenseGroup => string.Empty;

        #endregion

        #region Methods

        /// <summary>
        /// defaultName is not passed on; the config only receives the id and TypeName.
        /// </summary>
        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);

            var dataProviderConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(
                xElement => (Length?) xElement);
            // New calculations read raw observations as their source.
            dataProviderConfig.SourceType = ObservationDataProviderSourceType.Observation;

            // The default gate accepts distances from 0.1 m to 10000 m; the lambda reads a stored
            // gate value from XML as a nullable Length.
            var gateConfig = new FilterGateConfig<Length>(xElement => (Length?) xElement)
            {
                Min = Length.FromMetres(0.1),
                Max = Length.FromMetres(10000.0)
            };

            // The delegates read Distance from an observation, supply Length.Invalid as the
            // invalid marker, and convert to and from plain metres. The last one rebuilds a
            // DistanceObservation from the time and the filtered value.
            return new FilterCalc<DistanceObservation, Length>(
                config,
                dataProviderConfig,
                new DistanceStringConverter(),
                t => t.Distance,
                Length.Invalid,
                p => p.Metres,
                Length.FromMetres,
                (t, p) => new DistanceObservation(t, p),
                gateConfig);
        }

        public ICalculation CreateCalculation(XElement element)
        {
            // A Type attribute that does not match yields null rather than an exception.
            if ((string) element.Attribute("Type") != TypeName)
            {
                return null;
            }

            // A missing or empty Id element falls back to Guid.Empty before the rest of the config
            // is read from the same element.
            var config = new FilterCalcConfig((Guid?) element.Element("Id") ?? Guid.Empty, TypeName);
            config.FromXElement(element);

            var dataProviderConfig = new ObservationDataProviderExConfig<DistanceObservation, Length>(xElement => (Length?) xElement);
            dataProviderConfig.FromXElement(element.Element("DataProviderConfig"));

            // Gate limits are not defaulted here, so Min and Max come only from the GateConfig
            // element.
            var gateConfig = new FilterGateConfig<Length>(xElement => (Length?) xElement);
            gateConfig.FromXElement(element.Element("GateConfig"));

            return new FilterCalc<DistanceObservation, Length>(
                config,
                dataProviderConfig,
                new DistanceStringConverter(),
                t => t.Distance,
                Length.Invalid,
                p => p.Metres,
                Length.FromMetres,
                (t, p) => new DistanceObservation(t, p),
                gateConfig);
        }

        #endregion
    }
}
