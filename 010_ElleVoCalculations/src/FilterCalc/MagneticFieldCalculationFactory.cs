/*
 * Exports a factory that builds filter calculations over magnetic field observations with three
 * MagneticField components. Each CreateCalculation overload makes a FilterCalcConfig and a
 * three-component data provider config set to the Observation source, then passes both to Create.
 * The XElement overload restores both configs from saved XML first.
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
    internal partial class MagneticFieldCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Magnetic Field Filter Calculation";

        public string TypeDescription => "Smoothes magnetic field data data.";

        public string LicenseGroup => string.Empty;

        public ICalculation CreateCalculation(Guid id, string defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);
            // The three lambdas each lift one component value to MagneticField? for the data
            // provider config.
            var dataProviderExConfig = new ObservationDataProviderEx3Config<MagneticFieldObservation, MagneticField, MagneticField, MagneticField>(t => (MagneticField?)t, t => (MagneticField?)t, t => (MagneticField?)t)
            {
                SourceType = ObservationDataProviderSourceType.Observation
            };
            return Create(config, dataProviderExConfig);
        }

        public ICalculation CreateCalculation(XElement element)
        {
            if ((string)element.Attribute("Type") == TypeName)
            {
                // When the Id element is missing, the nullable cast yields null and Guid.Empty is
                // used as the identifier.
                var config = new FilterCalcConfig((Guid?)element.Element("Id") ?? Guid.Empty, TypeName);
                config.FromXElement(element);

                var dataProviderExConfig = new ObservationDataProviderEx3Config<MagneticFieldObservation, MagneticField, MagneticField, MagneticField>(t => (MagneticField?)t, t => (MagneticField?)t, t => (MagneticField?)t)
                {
                    SourceType = ObservationDataProviderSourceType.Observation
                };
                // As in the default path, the Observation source type is assigned before the saved
                // settings are applied.
                dataProviderExConfig.FromXElement(element.Element("DataProviderConfig"));

                return Create(config, dataProviderExConfig);
            }
            // Elements whose Type attribute is missing or differs from TypeName are not handled
            // here and produce null.
            return null;
        }
    }
}
