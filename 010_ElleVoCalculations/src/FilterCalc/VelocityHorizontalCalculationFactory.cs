/*
 * Builds horizontal-velocity smoothing calculations, where each observation carries two Speed
 * components that are filtered together. Both the new-instance path and the XML path prepare a
 * FilterCalcConfig and a two-value data provider config, then share Create. Create wires
 * FilterCalc2 to read VelocityX and VelocityY, convert each to and from metres per second, and
 * rebuild a VelocityHorizontalObservation from the two filtered speeds. Unlike the single-value
 * factories, no gate config is built.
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
    class VelocityHorizontalCalculationFactory : ICalculationFactory
    {
        public string TypeName => "Velocity Horizontal Filter Calculation";

        public string TypeDescription => "Smoothes velocity horizontal data.";

        public string LicenseGroup => string.Empty;



        /// <summary>
        /// Shared by both CreateCalculation overloads so the lambda wiring is defined once. The
        /// caller must prepare the configs, including SourceType, before calling it.
        /// </summary>
        static FilterCalc2<VelocityHorizontalObservation, Speed, Speed> Create(FilterCalcConfig config, ObservationDataProviderEx2Config<VelocityHorizontalObservation, Speed, Speed> dataProviderExConfig)
        {
            return new FilterCalc2<VelocityHorizontalObservation, Speed, Speed>(config, dataProviderExConfig, new SpeedStringConverter(),
                t => t.VelocityX, Speed.Invalid, // Get the filtered value
                t => t.MetresPerSecond, Speed.FromMetersPerSecond, new SpeedStringConverter(), // Speed converter for editor
                t => t.VelocityY, Speed.Invalid, // Get the filtered value
                t => t.MetresPerSecond, Speed.FromMetersPerSecond, // Get the raw value
                (time, x,y,o) => new VelocityHorizontalObservation(time, o.ReferenceFrame, x, y)); // Translivate
        }
        public ICalculation CreateCalculation(Guid id, String defaultName)
        {
            var config = new FilterCalcConfig(id, TypeName);

            // One cast lambda per component turns the provider's values into Speed for the X and Y
            // channels.
            var dpConfig = new ObservationDataProviderEx2Config<VelocityHorizontalObservation, Speed, Speed>(x => (Speed)x, y => (Speed)y); // Read from...
            dpConfig.SourceType = ObservationDataProviderSourceType.Observation; // Store into... otherwise defaults to recieved input
            
            return Create(config, dpConfig);
        }

        public ICalculation CreateCalculation(System.Xml.Linq.XElement element)
        {
            // Any other Type, including a missing attribute, which casts to null, skips this
            // branch and yields null.
            if ((string)element.Attribute("Type") == TypeName)
            {
                // A missing Id element gives a null Guid? and therefore Guid.Empty.
                var config = new FilterCalcConfig((Guid?)element.Element("Id") ?? Guid.Empty, TypeName);
                config.FromXElement(element);
                var dpConfig = new ObservationDataProviderEx2Config<VelocityHorizontalObservation, Speed, Speed>(x => (Speed)x, y => (Speed)y);
                // Set before reading the XML so Observation remains whenever the saved settings
                // leave the source type out.
                dpConfig.SourceType = ObservationDataProviderSourceType.Observation;
                dpConfig.FromXElement(element.Element("DataProviderConfig")); // Read from XML
                return Create(config, dpConfig);
            }
            return null;
        }

    }

   
}
