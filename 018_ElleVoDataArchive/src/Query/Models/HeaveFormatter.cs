/*
 * Formats heave observations, stored as lengths, in a chosen length unit for query output. The
 * provider constructor starts from the elevation display format. The XML constructor restores the
 * unit from a symbol, or failing that from a numeric unit code. Interpolator chooses or blends a
 * sample for a requested time. ObservationFormatter converts the heave to Units before printing it
 * with Format.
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
    internal class HeaveFormatter : BasicUnitFormatter<HeaveObservation, HeaveObs>
    {
        //  format constructor
        public HeaveFormatter (QueryDataSourceProvider<HeaveObservation> provider, bool headerIsFullpath = false)
            : base (provider, headerIsFullpath)
        {
            // Heave shares the elevation display format from the length type.
            Format = Length.DisplayElevationValueFormat;
        }

        //  xml constructor
        public HeaveFormatter (XElement element)
            : base (element)
        {
            var unitDesignator = element.GetElementValue<string> ("UnitSymbol");
            // Enough to handle case where the unit is consistent.
            if (unitDesignator != null)
            {
                Units = LengthUnits.GetUnit (LengthUnits.ParseLengthUnit (unitDesignator));
            }
            else
            {
                // Otherwise fall back to the stored unit code.
                var unitCode = (int?)element.Element ("UoMCode");
                // Casting the element to int? gives null when UoMCode is missing, so with neither
                // element present this constructor leaves Units untouched.
                if (unitCode.HasValue)
                {
                    // The stored integer is cast straight to LengthUoMCode before the unit lookup.
                    Units = LengthUnits.ToUnit ((LengthUoMCode)unitCode.Value);
                }
            }
        }

        /// <summary>
        /// Serialization is left entirely to the base class.
        /// </summary>
        public override XElement ToXElement (XName name)
        {
            var element = base.ToXElement (name);
            return element;
        }

        // ITrackedType interface
        public override string DisplayName
        {
            get { return Strings.HeaveFormatter; }
        }

        public override Type PropertyType
        {
            get { return typeof (Length); }
        }

        // IQueryFormatter<HeaveObservation> interface.
        protected override Unit GetUnit (int? code)
        {
            // Matches a length unit by code. A code no unit has returns null.
            return LengthUnits.Units.FirstOrDefault (s => s.Code == code);
        }

        protected override ObservationInterpolation<HeaveObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<HeaveObservation>
                    ((systemTime, observations) =>
                    {
                        // Out-of-span or empty input gives Length.Invalid at the requested time
                        // rather than an extrapolated heave. The first and last samples are read
                        // as the span limits, so the list must be in ascending time order.
                        if (
                            (!observations.Any ())
                            || (observations.First ().SystemTime > systemTime)
                            || (systemTime > observations.Last ().SystemTime)
                            )
                        {
                            return new HeaveObservation (systemTime, Length.Invalid);
                        }

                        var nextIndex = GetNext (systemTime, observations);
                        var next = observations.ElementAt (nextIndex);

                        // A sample exactly at the requested time is returned without blending.
                        if (next.SystemTime == systemTime)
                        {
                            return next;
                        }

                        // If there is no earlier sample to pair with, the next one is returned as
                        // is.
                        var previous = GetPrevious (nextIndex, observations);
                        if (previous != null)
                        {
                            return previous.Lerp (next, systemTime);
                        }

                        return next;
                    });
            }
        }

        protected override ObservationFormatter<HeaveObservation> ObservationFormatter
        {
            // Rebuilt on each read, so it always uses the current Units and Format.
            get { return CreateFormatter (Units, Format); }
        }

        // Public static methods.
        public static ObservationFormatter<HeaveObservation> CreateFormatter (Unit unit, string Format)
        {
            return new ObservationFormatter<HeaveObservation>
                (obs =>
                    {
                        var obsOffset = obs.Heave;
                        // The heave is converted to the target unit first. Inside the lambda,
                        // Format is the static method's parameter, not the instance property.
                        obsOffset = obsOffset.ToUnitType (unit);
                        return obsOffset.ToString (Format);
                    });
        }
    }
}
