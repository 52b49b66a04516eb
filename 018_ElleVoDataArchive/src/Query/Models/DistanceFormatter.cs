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
    /// Distance Formatter
    /// </summary>
    internal class DistanceFormatter : BasicUnitFormatter<DistanceObservation, DistanceObs>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DistanceFormatter"/> class.
        /// </summary>
        /// <param name="provider">Query data source provider</param>
        /// <param name="headerIsFullPath">if set to true then var name will use the full path</param>
        public DistanceFormatter(QueryDataSourceProvider<DistanceObservation> provider, bool headerIsFullPath = false) : base(provider, headerIsFullPath)
        {
            Format = Length.DisplayDistanceValueFormat;
        }

        /// <summary>
        /// Restores the unit from the symbol first and falls back to the numeric unit code; if
        /// neither is present the unit set by the base stays.
        /// </summary>
        public DistanceFormatter(XElement element)
            : base(element)
        {
            string symbol = element.GetElementValue<string>("UnitSymbol");
            if (symbol != null)
            {
                Units = LengthUnits.GetUnit(LengthUnits.ParseLengthUnit(symbol));
                // Returning here keeps a present symbol from being overridden by a code in the
                // same element.
                return;
            }

            var code = (int?)element.Element("UoMCode");


            if (code.HasValue)
            {
                // The code is cast straight to the enumeration, so an unknown number is passed on
                // as is.
                Units = LengthUnits.ToUnit((LengthUoMCode)code.Value);
            }
        }

        /// <summary>
        /// Gets the formatter display name
        /// </summary>
        /// <value>Display name</value>
        public override string DisplayName => Strings.DistanceFormatter;

        /// <summary>
        /// Gets the formatter property type
        /// </summary>
        /// <value>Type of the property</value>
        public override Type PropertyType => typeof(Length);

        /// <summary>
        /// Gets the interpolator for observations
        /// </summary>
        /// <returns>Observation interpolation method</returns>
        protected override ObservationInterpolation<DistanceObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<DistanceObservation>((systemTime, observations) =>
                {
                    // Times outside the first-to-last range give an invalid length, never an
                    // extrapolated distance.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                    {
                        return new DistanceObservation(systemTime, Length.Invalid);
                    }

                    var next = GetNext(systemTime, observations);
                    var obsNext = observations.ElementAt(next);
                    if (obsNext.SystemTime == systemTime)
                    {
                        return obsNext;
                    }

                    var prev = GetPrevious(next, observations);
                    // Interpolates linearly between the surrounding readings, e.g. 100 m at 0 s
                    // and 200 m at 10 s gives 150 m at 5 s.
                    if (prev != null)
                    {
                        return prev.Lerp(obsNext, systemTime);
                    }

                    return obsNext;
                });
            }
        }

        /// <summary>
        /// Gets the unit based upon the code
        /// </summary>
        /// <param name="code">Code to get the units from</param>
        /// <returns>Units for the code (invalid if code not found)</returns>
        protected override Unit GetUnit(int? code) => LengthUnits.Units.FirstOrDefault(s => s.Code == code);

        /// <summary>
        /// Gets the observation formatter using the distance units and itemFormat for string output
        /// </summary>
        public static ObservationFormatter<DistanceObservation> CreateFormatter(Unit unit, string format)
        {
            return new ObservationFormatter<DistanceObservation>(obs =>
            {
                var u = obs.Distance;
                // Converted to the requested unit first so the numeric part of the format refers
                // to that unit.
                u = u.ToUnitType(unit);
                return u.ToString(format);
            });
        }

        /// <summary>
        /// Gets the observation formatter using the configured distance units and itemFormat for string output
        /// </summary>
        protected override ObservationFormatter<DistanceObservation> ObservationFormatter => CreateFormatter(Units, Format);

        /// <summary>
        /// Offered choices for the distance format; the entries containing "u" include the unit
        /// symbol in the output.
        /// </summary>
        public static string[] FormatOptions = new string[] { "0", "0.0", "0.00", "0.000", "u", "0 u", "0.0 u", "0.00 u", "0.000 u", "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u", "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u", "#,##0", "#,##0.0", "#,##0.00", "#,##0.000", "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };
    }
}
