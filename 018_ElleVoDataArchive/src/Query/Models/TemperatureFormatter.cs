/*
 * Turns temperature observations from a query data source into text. Each observation is
 * interpolated to a requested system time, converted to the formatter's unit and printed with its
 * format string. The format comes from display preferences when the formatter is built from a
 * provider. When it is built from a saved XML element, the unit comes from a stored symbol
 * instead.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    class TemperatureFormatter : BasicUnitFormatter<TemperatureObservation, TemperatureObs>
    {
        public TemperatureFormatter(QueryDataSourceProvider<TemperatureObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            Format = TemperaturePreferences.DisplayTemperatureValueFormat;
        }

        public TemperatureFormatter(XElement element)
            :base(element)
        {
            var symbol = element.GetElementValue<string>("UnitSymbol");
            // The stored symbol is parsed into a temperature unit, then mapped to the Unit object
            // that later conversions use.
            Units = TemperatureUnits.ToUnit(TemperatureUnits.ParseTemperatureUnit(symbol));
        }

        public override XElement ToXElement(XName name)
        {
            var element = base.ToXElement(name);
            // The unit is appended as a "Units" child after whatever the base class writes.
            element.Add(new XElement("Units", Units));
            return element;
        }

        public override string DisplayName
        {
            get { return LocalizedResources.Strings.TemperatureFormatter; }
        }

        public override Type PropertyType
        {
            get { return typeof(Temperature); }
        }

        protected override Unit GetUnit(int? code)
        {
            // Yields null when no entry's Code matches the given code.
            return TemperatureUnits.Units.FirstOrDefault(s => s.Code == code);
        }

        protected override ObservationInterpolation<TemperatureObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<TemperatureObservation>((systemTime, observations) =>
                {
                    // An empty list, or a time before the first or after the last observation,
                    // gives a sample holding Temperature.Invalid. Only the first and last entries
                    // are checked, so the list is expected to be ordered by SystemTime.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                        return new TemperatureObservation(systemTime, Temperature.Invalid);

                    var next = GetNext(systemTime, observations);
                    var after = observations.ElementAt(next);

                    // An exact time match is returned unchanged. Otherwise the value is blended
                    // linearly from the previous observation to this one.
                    if (after.SystemTime == systemTime)
                        return after;

                    var before = GetPrevious(next, observations);

                    if (before != null)
                        return before.Lerp(after, systemTime);

                    return after;
                });
            }
        }

        protected override ObservationFormatter<TemperatureObservation> ObservationFormatter
        {
            get { return CreateFormatter(Units, Format); }
        }

        public static ObservationFormatter<TemperatureObservation> CreateFormatter(Unit unit, string itemFormat)
        {
            // The value is converted before it is printed, so the format string applies to the
            // number in the chosen unit.
            return new ObservationFormatter<TemperatureObservation>((obs) => obs.Temperature.ToUnitType(unit).ToString(itemFormat));
        }
    }
}
