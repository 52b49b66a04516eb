/*
 * Formats speed observations as a single text column, converted to a chosen speed unit and written
 * with a format string. A formatter built from a data provider gets the default display format,
 * and one built from saved XML restores its unit from the stored symbol. At a requested time the
 * Interpolator returns a stored, blended or invalid observation, and the formatter from
 * CreateFormatter converts and prints its speed.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
#pragma warning disable S110 // Inheritance tree of classes should not be too deep
    class SpeedFormatter : BasicUnitFormatter<SpeedObservation, SpeedObs>
#pragma warning restore S110 // Inheritance tree of classes should not be too deep
    {
        public SpeedFormatter(QueryDataSourceProvider<SpeedObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            // Only the provider path sets Format here; the XML constructor sets no Format in this
            // class.
            Format = SpeedPreferences.DisplaySpeedValueFormat;
        }

        public SpeedFormatter(XElement element) : base(element)
        {
            // The unit is saved as its symbol text under the UnitSymbol element. It is parsed to a
            // speed unit, then mapped to a Unit object.
            var speedUnitSymbol = element.GetElementValue<string>(nameof(UnitSymbol));
            Units = SpeedUnits.ToUnit(SpeedUnits.ParseSpeedUnit(speedUnitSymbol));
        }

        public override string DisplayName => Strings.SpeedFormatter;

        public override Type PropertyType => typeof(Speed);

        /// <summary>
        /// Maps a numeric unit code to the matching speed unit, or to null when no unit has that
        /// code.
        /// </summary>
        protected override Unit GetUnit(int? code)
        {
            return SpeedUnits.Units.FirstOrDefault(s => s.Code == code);
        }

        protected override ObservationInterpolation<SpeedObservation> Interpolator => new ObservationInterpolation<SpeedObservation>(
            (systemTime, observations) =>
            {
                // An empty list, or a time outside the stored range, gives Speed.Invalid at the
                // requested time. Inside the range, an exact match is returned, otherwise the
                // neighbours are blended with Lerp.
                if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                {
                    return new SpeedObservation(systemTime, Speed.Invalid);
                }

                var next = Formatter<SpeedObservation, SpeedObs>.GetNext(systemTime, observations);
                var nextObservation = observations.ElementAt(next);

                if (nextObservation.SystemTime == systemTime)
                {
                    return nextObservation;
                }

                var previousObservation = GetPrevious(next, observations);
                if (previousObservation != null)
                {
                    return previousObservation.Lerp(nextObservation, systemTime);
                }

                return nextObservation;
            });

        /// <summary>
        /// Captures the unit code and format that are current when the property is read.
        /// </summary>
        protected override ObservationFormatter<SpeedObservation> ObservationFormatter => CreateFormatter(Units.Code, Format);

        public static ObservationFormatter<SpeedObservation> CreateFormatter(int? itemSelectedUnit, string itemFormat)
        {
            // The unit is looked up once per created formatter, not once per observation.
            var unit = SpeedUnits.Units.FirstOrDefault(s => s.Code == itemSelectedUnit);

            return new ObservationFormatter<SpeedObservation>(
                obs => obs.Speed.ToUnitType(unit).ToString(itemFormat));
        }
    }
}
