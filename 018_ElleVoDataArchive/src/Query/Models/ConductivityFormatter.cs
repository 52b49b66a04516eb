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
    /// <summary>
    /// Conductivity Formatter
    /// </summary>
    internal class ConductivityFormatter : BasicUnitFormatter<ConductivityObservation, ConductivityObs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ConductivityFormatter"/> class.
        /// </summary>
        /// <param name="provider">Query data source provider</param>
        /// <param name="headerIsFullpath">if set to true then var name will use the full path</param>
        public ConductivityFormatter(QueryDataSourceProvider<ConductivityObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            Format = ConductivityPreferences.DisplayConductivityValueFormat;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConductivityFormatter"/> class.
        /// </summary>
        /// <param name="element">XElement configuration</param>
        public ConductivityFormatter(XElement element) : base(element)
        {
            // Only the symbol element is read here; a configuration saved with just a unit code is
            // not restored by this constructor.
            string symbol = element.GetElementValue<string>("UnitSymbol");

            Units = ConductivityUnits.ToUnit(ConductivityUnits.ParseConductivityUnit(symbol));
        }

        /// <summary>
        /// Gets the formatter display name
        /// </summary>
        /// <value>Display name</value>
        public override string DisplayName => Strings.ConductivityFormatter;

        /// <summary>
        /// Gets the formatter property type
        /// </summary>
        /// <value>Type of the property</value>
        public override Type PropertyType => typeof(Conductivity);

        /// <summary>
        /// Gets the unit based upon the code
        /// </summary>
        /// <param name="code">Code to get the units from</param>
        /// <returns>Units for the code (invalid if code not found)</returns>
        protected override Unit GetUnit(int? code) => ConductivityUnits.Units.FirstOrDefault(s => s.Code == code);

        /// <summary>
        /// Gets the interpolator for observations
        /// </summary>
        /// <returns>Observation interpolation method</returns>
        protected override ObservationInterpolation<ConductivityObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<ConductivityObservation>((systemTime, observations) =>
                {
                    // Requests outside the recorded time span produce an invalid conductivity
                    // instead of extrapolating.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                    {
                        return new ConductivityObservation(systemTime, Conductivity.Invalid);
                    }

                    var next = GetNext(systemTime, observations);
                    var obsNext = observations.ElementAt(next);
                    // An exact time match returns the stored reading without interpolation.
                    if (obsNext.SystemTime == systemTime)
                    {
                        return obsNext;
                    }

                    var prev = GetPrevious(next, observations);
                    if (prev != null)
                    {
                        // Linear blend by time, e.g. 2.0 at 10 s and 4.0 at 20 s gives 3.0 at 15
                        // s.
                        return prev.Lerp(obsNext, systemTime);
                    }

                    // Reached only when no earlier reading exists, so the next reading stands in.
                    return obsNext;
                });
            }
        }

        /// <summary>
        /// Gets the observation formatter using the configured conductivity units and itemFormat for string output
        /// </summary>
        protected override ObservationFormatter<ConductivityObservation> ObservationFormatter => CreateFormatter(Units, Format);

        /// <summary>
        /// Creates the observation formatter using the conductivity units and itemFormat for string output
        /// </summary>
        /// <param name="unit">Conductivity units to convert to</param>
        /// <param name="itemFormat">Conductivity output format</param>
        /// <returns>Observation formatter</returns>
        public static ObservationFormatter<ConductivityObservation> CreateFormatter(Unit unit, string itemFormat)
        {
            return new ObservationFormatter<ConductivityObservation>(obs =>
            {
                // Conversion to the chosen unit happens before formatting, so the format string
                // applies to the converted number.
                var c = obs.Conductivity;
                c = c.ToUnitType(unit);

                return c.ToString(itemFormat);
            });
        }
    }
}
