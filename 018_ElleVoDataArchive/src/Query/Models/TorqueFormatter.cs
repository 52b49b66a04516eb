/*
 * Formats torque observations from a query data source as text. The observations are interpolated
 * to a requested system time, converted to the formatter's unit and printed with its format
 * string. The unit comes from a symbol stored in XML, or the format comes from display preferences
 * when a provider is given. The class also publishes a table of format strings for torque values.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    class TorqueFormatter : BasicUnitFormatter<TorqueObservation, TorqueObs>
    {
        public TorqueFormatter(QueryDataSourceProvider<TorqueObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            Format = TorquePreferences.DisplayTorqueValueFormat;
        }

        public TorqueFormatter(XElement element)
            :base(element)
        {
            var symbol = element.GetElementValue<string>("UnitSymbol");
            // The symbol read from the element is parsed into a torque unit and mapped to the Unit
            // object used by CreateFormatter.
            Units = TorqueUnits.ToUnit(TorqueUnits.ParseTorqueUnit(symbol));
        }

        public override string DisplayName
        {
            get { return LocalizedResources.Strings.TorqueFormatter; }
        }

        public override Type PropertyType
        {
            get { return typeof(Torque); }
        }

        protected override Unit GetUnit(int? code)
        {
            // Returns null when no torque unit has the requested Code.
            return TorqueUnits.Units.FirstOrDefault(s => s.Code == code);
        }

        protected override ObservationInterpolation<TorqueObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<TorqueObservation>((systemTime, observations) =>
                {
                    // Requests that fall outside the span of the list, or hit an empty list, get a
                    // sample marked Torque.Invalid instead of an extrapolated one. This relies on
                    // the list being in SystemTime order.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                        return new TorqueObservation(systemTime, Torque.Invalid);

                    // GetNext supplies an index into the list, and the element at that index is
                    // the candidate at or after systemTime.
                    var next = GetNext(systemTime, observations);
                    var after = observations.ElementAt(next);

                    if (after.SystemTime == systemTime)
                        return after;

                    var before = GetPrevious(next, observations);

                    // With no earlier observation the later one is returned as is, so the value is
                    // never blended with nothing.
                    if (before != null)
                        return before.Lerp(after, systemTime);

                    return after;
                });
            }
        }

        protected override ObservationFormatter<TorqueObservation> ObservationFormatter
        {
            get { return CreateFormatter(Units, Format); }
        }

        public static ObservationFormatter<TorqueObservation> CreateFormatter(Unit unit, string itemFormat)
        {
            // The formatter captures unit and itemFormat when it is created. Changing Units or
            // Format afterwards needs a new formatter, which the ObservationFormatter getter
            // builds on every read.
            return new ObservationFormatter<TorqueObservation>((obs) => obs.Torque.ToUnitType(unit).ToString(itemFormat));
        }

        /// <summary>
        /// Each precision from zero to three decimals appears both bare and with a "u" token. It
        /// also appears with comma grouping and with dot grouping, with the separators swapped in
        /// the dot-grouped entries.
        /// </summary>
        public static string[] FormatOptions =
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
