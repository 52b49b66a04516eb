/*
 * Formats vertical velocity observations as a single speed column through the BasicUnitFormatter
 * base. The unit comes either from the base defaults, with the speed display format set in the
 * constructor, or from a UnitSymbol element when the formatter is rebuilt from XML. The
 * ObservationFormatter property passes Units and Format to CreateFormatter. The Interpolator
 * returns an invalid speed outside the stored time span and blends neighbouring observations
 * inside it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Xml.Linq;

using ElleVo.Common;
using static ElleVo.Common.Extensions.XLinq;
using ElleVo.Common.Units;

using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.Models;

using ElleVo.NavViewCore.Observations;


namespace ElleVo.DataArchive.Query.Models
{
    class VelocityVerticalFormatter: BasicUnitFormatter<VelocityVerticalObservation, VelocityVerticalObs>
    {
        /// <summary>
        /// Default constructor for database formatters
        /// </summary>
        public VelocityVerticalFormatter(QueryDataSourceProvider<VelocityVerticalObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
            Format = SpeedPreferences.DisplaySpeedValueFormat;
        }

        /// <summary>
        /// Default constructor from an xml element
        /// </summary>
        public VelocityVerticalFormatter(XElement element) : base(element)
        {
            // The stored unit symbol is parsed to a speed unit and mapped to a Unit, overwriting
            // any Units value the base constructor set.
            var unit = element.GetElementValue<string>("UnitSymbol");
            Units = SpeedUnits.ToUnit(SpeedUnits.ParseSpeedUnit(unit));
        }

        public override string DisplayName
        {
            get { return LocalizedResources.Strings.VelocityVerticalFormatter; }
        }

        public override Type PropertyType
        {
            get { return typeof(Speed); }
        }

        protected override ElleVo.Common.Units.Unit GetUnit(int? code)
        {
            // Looks up a speed unit by its numeric code; with no match the result is the default
            // value for Unit.
            return SpeedUnits.Units.FirstOrDefault(s => s.Code == code);
        }

        protected override ObservationInterpolation<VelocityVerticalObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<VelocityVerticalObservation>((systemTime, observations) =>
                {
                    // An empty series, or a time outside the first-to-last span, gives an
                    // observation with an invalid speed rather than the nearest value.
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                    {
                        return new VelocityVerticalObservation(systemTime, Speed.Invalid);
                    }
                    var next = GetNext(systemTime, observations);
                    var right = observations.ElementAt(next);
                    if (right.SystemTime == systemTime)
                    {
                        return right;
                    }
                    var left = GetPrevious(next, observations);
                    if (left != null)
                    {
                        // Between two stored observations the left one is blended toward the right
                        // with Lerp; an exact match or a missing left neighbour returns the right
                        // observation.
                        return left.Lerp(right, systemTime);
                    }
                    return right;
                });
            }
        }

        protected override ObservationFormatter<VelocityVerticalObservation> ObservationFormatter
        {
            get
            {
                return CreateFormatter(Units, Format);
            }
        }

        public static ObservationFormatter<VelocityVerticalObservation> CreateFormatter(ElleVo.Common.Units.Unit units, string format)
        {
            return new ObservationFormatter<VelocityVerticalObservation>(obs =>
            {
                // VelocityZ is converted to the unit and formatted with the format string, both
                // captured when the formatter is created.
                return obs.VelocityZ.ToUnitType(units).ToString(format);
            });
        }
    }
}
