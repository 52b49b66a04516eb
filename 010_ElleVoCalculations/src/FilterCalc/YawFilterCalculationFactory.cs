/*
 * Registers through MEF a factory that builds yaw filter calculations, either new with default
 * settings or restored from a saved XML element. It mirrors the speed factory, but works with
 * Angle values in decimal degrees and opens the default gate to the full range from negative to
 * positive infinity. Both creation paths pass FilterCalc the same delegates, so they must be kept
 * in step, and the XML path returns null when the element's Type attribute names another
 * calculation.
 */
using System;
using System.ComponentModel.Composition;
using System.Xml.Linq;
using ElleVo.Calculations.Models;
using ElleVo.Common.Converters;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.Calculations.FilterCalc
{
    /// <summary>
    /// Exported under ICalculationFactory so MEF can discover it; TypeName is the key compared with
    /// the saved Type attribute.
    /// </summary>
    [Export (typeof (ICalculationFactory))]
    internal class YawFilterCalculationFactory : ICalculationFactory
    {
        #region ICalculationFactory Members

        public string TypeName
        {
            get { return "Yaw Filter Calculation"; }
        }
        
        public string TypeDescription
        {
            get { return "Smoothes yaw data."; }
        }

        public string LicenseGroup
        {
            get { return string.Empty; }
        }
        
        public ICalculation CreateCalculation (Guid id, string defaultName)
        {
            var calcConfig = new FilterCalcConfig (id, TypeName);

            // The value parser casts an XElement to Angle? rather than calling a FromXElement
            // method as the speed factory does. Only new calculations set SourceType here.
            var dpc = new ObservationDataProviderExConfig<YawObservation, Angle>
                          (x => (Angle?) x) {
                SourceType = ObservationDataProviderSourceType.Observation };

            // The default bounds are NegativeInfinity and Infinity, so no yaw value is limited by
            // the gate until a user narrows the range.
            var gateConfig = new FilterGateConfig<Angle> (x => (Angle?) x)
            { Min = Angle.NegativeInfinity,
              Max = Angle.Infinity
            };
            
            // The delegates read Yaw from an observation, give Angle.Invalid as the invalid value,
            // convert to a double in decimal degrees and back with Angle.FromDegrees, and build a
            // new YawObservation from a time and a value.
            return new FilterCalc<YawObservation, Angle> (calcConfig,
                                                          dpc,
                                                          new AngleStringConverter (),
                                                          x => x.Yaw,
                                                          Angle.Invalid,
                                                          x => x.DecimalDegrees,
                                                          Angle.FromDegrees,
                                                          (t, x) => new YawObservation (t, x),
                                                          gateConfig);


        }

        public ICalculation CreateCalculation (XElement element)
        {
            // A missing Type attribute casts to null, fails the comparison, and leads to the null
            // return.
            if ((string) element.Attribute ("Type") == TypeName) {
                // A missing Id element becomes Guid.Empty before FromXElement reads the other
                // settings.
                var calcConfig = new FilterCalcConfig ((Guid?) element.Element ("Id") ?? Guid.Empty, TypeName);
                calcConfig.FromXElement (element);

                var dpc = new ObservationDataProviderExConfig<YawObservation, Angle>
                            (x => (Angle?) x) ;
                dpc.FromXElement (element.Element("DataProviderConfig"));

                // The bounds here come only from the GateConfig child element, not from the
                // infinite defaults used for new calculations.
                var gateConfig = new FilterGateConfig<Angle> (x => (Angle?) x);
                gateConfig.FromXElement (element.Element ("GateConfig"));

                return new FilterCalc<YawObservation, Angle> (calcConfig,
                                                              dpc,
                                                              new AngleStringConverter (),
                                                              x => x.Yaw,
                                                              Angle.Invalid,
                                                              x => x.DecimalDegrees,
                                                              Angle.FromDegrees,
                                                              (t, x) => new YawObservation (t, x),
                                                              gateConfig);
            }

            return null;
        }

        #endregion
    }

}
