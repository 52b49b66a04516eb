/*
 * Formats force observations for query output in a chosen unit and number format. It is built
 * either from a data source provider, starting from the preference default display format, or from
 * XML, taking the unit from the UnitSymbol element. Interpolator turns a requested time and the
 * sample list into one observation. ObservationFormatter then converts that observation's force to
 * Units and prints it with Format.
 */
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    internal class ForceFormatter : BasicUnitFormatter<ForceObservation, ForceObs>
    {
        // Constructor.
        public ForceFormatter (QueryDataSourceProvider<ForceObservation> provider, bool headerIsFullpath = false)
            : base (provider, headerIsFullpath)
        {
            // The provider path sets only the display format; this constructor does not choose a
            // unit.
            Format = ForcePreferences.DisplayForceValueFormat;
        }
        //  xml constructor
        public ForceFormatter (XElement element)
            : base (element)
        {
            // The UnitSymbol text is parsed into a force unit and mapped to a Unit object. Unlike
            // the heave formatter, there is no fallback to a stored unit code here.
            var unitDesignator = element.GetElementValue<string> ("UnitSymbol");
            Units = ForceUnits.ToUnit (ForceUnits.ParseForceUnit (unitDesignator));
        }

        // ITrackedType interface
        public override string DisplayName
        {
            get { return Strings.ForceFormatter; }
        }

        public override Type PropertyType
        {
            get { return typeof (Force); }
        }

        // IQueryFormatter<ForceObservation> interface.
        protected override Unit GetUnit (int? code)
        {
            // Finds the unit whose numeric code matches. A code that no unit carries yields null
            // from FirstOrDefault.
            return ForceUnits.Units.FirstOrDefault (s => s.Code == code);
        }

        protected override ObservationInterpolation<ForceObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<ForceObservation>
                    ((systemTime, observations) =>
                    {
                        // An empty list, or a time outside the first-to-last sample span, gives an
                        // invalid force rather than an extrapolated one. The check treats First
                        // and Last as the earliest and latest samples, so the list must be in
                        // ascending time order. For samples at 10 s and 20 s, a request at 25 s
                        // returns Force.Invalid stamped 25 s, while 10 s and 20 s pass.
                        if (
                            (!observations.Any ())
                            || (observations.First ().SystemTime > systemTime)
                            || (systemTime > observations.Last ().SystemTime)
                            )
                        {
                            return new ForceObservation (systemTime, Force.Invalid);
                        }

                        var nextIndex = GetNext (systemTime, observations);
                        var next = observations.ElementAt (nextIndex);

                        // A sample exactly at the requested time is returned as is, with no
                        // blending.
                        if (next.SystemTime == systemTime)
                        {
                            return next;
                        }

                        // With no earlier neighbour, the next sample is returned unchanged.
                        // Otherwise Lerp combines the two samples for the requested time.
                        var previous = GetPrevious (nextIndex, observations);
                        if (previous != null)
                        {
                            return previous.Lerp (next, systemTime);
                        }

                        return next;
                    });
            }
        }

        protected override ObservationFormatter<ForceObservation> ObservationFormatter
        {
            // A new formatter is built on each read, so a change to Units or Format applies on the
            // next use.
            get { return CreateFormatter (Units, Format); }
        }

        // Public static methods.
        public static ObservationFormatter<ForceObservation> CreateFormatter (Unit unit, string itemFormat)
        {
            return new ObservationFormatter<ForceObservation>
                (obs =>
                    {
                        var obsForce = obs.Force;
                        // Conversion comes before ToString, so the printed number is in the
                        // requested unit whatever unit was recorded.
                        obsForce = obsForce.ToUnitType (unit);
                        return obsForce.ToString (itemFormat);
                    });
        }

        /// <summary>
        /// Format choices that differ in decimal places, digit grouping and whether a u symbol is
        /// included.
        /// </summary>
        public static string[] FormatOptions = new[]
            {
                "0",
                "0.0",
                "0.00",
                "0.000",
                "u",
                "0 u",
                "0.0 u",
                "0.00 u",
                "0.000 u",
                "#,##0 u",
                "#,##0.0 u",
                "#,##0.00 u",
                "#,##0.000 u",
                "#.##0 u",
                "#.##0,0 u",
                "#.##0,00 u",
                "#.##0,000 u",
                "#,##0",
                "#,##0.0",
                "#,##0.00",
                "#,##0.000",
                "#.##0",
                "#.##0,0",
                "#.##0,00",
                "#.##0,000"
            };
    }
}
