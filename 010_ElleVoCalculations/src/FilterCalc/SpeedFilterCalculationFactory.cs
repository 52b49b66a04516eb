/*
 * Registers through MEF a factory that builds speed filter calculations, either new with default
 * settings or restored from a saved XML element. Both paths build the same three configurations
 * (calculation, data provider, gate) and pass them to FilterCalc with an identical set of
 * speed-specific delegates, so a change to one constructor call should be mirrored in the other.
 * The XML path returns null for an element whose Type attribute names a different calculation.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.FilterCalc
{
    /// <summary>
    /// Exported under ICalculationFactory so MEF can discover it; TypeName is also the key compared
    /// with the saved Type attribute.
    /// </summary>
    [Export (typeof (ICalculationFactory))]
    internal class SpeedFilterCalculationFactory : ICalculationFactory
    {
        #region ICalculationFactory Members

        public string TypeName
        {
            get { return "Speed Filter Calculation"; }
        }
        
        public string TypeDescription
        {
            get { return "Smoothes speed data."; }
        }

        public string LicenseGroup
        {
            get { return string.Empty; }
        }
        
        public ICalculation CreateCalculation (Guid id, string defaultName)
        {
            var calcConfig = new FilterCalcConfig (id, TypeName);

            // New calculations take their input from observations. The XML path does not set
            // SourceType here and leaves it to dpc.FromXElement.
            var dpc = new ObservationDataProviderExConfig<SpeedObservation, Speed>
                          (x => Speed.FromXElement (x)) {
                SourceType = ObservationDataProviderSourceType.Observation };

            // Default gate range runs from -10.0 * 1000000.0 = -10,000,000 m/s up to
            // Speed.Infinity. The lambda lets the gate read Speed values back from XML.
            var gateConfig = new FilterGateConfig<Speed> (x => Speed.FromXElement (x))
            { Min = Speed.FromMetersPerSecond (-10.0 * 1000000.0),
              Max = Speed.Infinity
            };
            
            // The delegates read Speed from an observation, give Speed.Invalid as the invalid
            // value, convert to a double in metres per second and back, and build a new
            // SpeedObservation from a time and a value.
            return new FilterCalc<SpeedObservation, Speed> (calcConfig,
                                                            dpc,
                                                            new SpeedStringConverter (),
                                                            x => x.Speed,
                                                            Speed.Invalid,
                                                            x => x.MetresPerSecond,
                                                            Speed.FromMetersPerSecond,
                                                            (t, x) => new SpeedObservation (t, x),
                                                            gateConfig);


        }

        public ICalculation CreateCalculation (XElement element)
        {
            // A missing Type attribute casts to null, which never equals TypeName, so such
            // elements also fall through to return null.
            if ((string) element.Attribute ("Type") == TypeName) {
                // A missing Id element casts to a null Guid? and becomes Guid.Empty; FromXElement
                // then reads the remaining settings from the same element.
                var calcConfig = new FilterCalcConfig ((Guid?) element.Element ("Id") ?? Guid.Empty, TypeName);
                calcConfig.FromXElement (element);

                var dpc = new ObservationDataProviderExConfig<SpeedObservation, Speed>
                            (x => Speed.FromXElement (x)) ;
                dpc.FromXElement (element.Element("DataProviderConfig"));

                // No Min or Max is set here; the gate bounds come only from the GateConfig child
                // element.
                var gateConfig = new FilterGateConfig<Speed> (x => Speed.FromXElement (x));
                gateConfig.FromXElement (element.Element ("GateConfig"));

                return new FilterCalc<SpeedObservation, Speed> (calcConfig,
                                                                dpc,
                                                                new SpeedStringConverter (),
                                                                x => x.Speed,
                                                                Speed.Invalid,
                                                                x => x.MetresPerSecond,
                                                                Speed.FromMetersPerSecond,
                                                                (t, x) => new SpeedObservation (t, x),
                                                                gateConfig);
            }

            return null;
        }

        #endregion
    }
}
