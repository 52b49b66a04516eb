/*
 * Formats total station observations into several text columns at once. The columns are slope
 * distance, vertical angle, horizontal angle and an accuracy for each. A list of output items,
 * built with defaults or loaded from XML by the base class, decides which columns appear, in what
 * order, and with which unit and format. CreateFormatter reads that list on every observation.
 * Interpolate shares the out-of-range and lerp rules of the single-value formatters.
 */
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Query.Formatters.Models;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ElleVo.DataArchive.Query.Models
{
    class TotalStationFormatter : MultiFormatter<TotalStationObservation, TotalStationObs>
    {
        public TotalStationFormatter(QueryDataSourceProvider<TotalStationObservation> provider, bool headerIsFullpath = false)
            : base(provider, headerIsFullpath)
        {
            
        }

        public TotalStationFormatter(XElement element)
            : base(element)
        {

        }

        public override string DisplayName
        {
            get { return LocalizedResources.Strings.TotalStationFormatter; }
        }

        public override XElement ToXElement(XName name)
        {
            // Adds nothing beyond the base element, because the per-column settings live in the
            // output items.
            var element = base.ToXElement(name);
            return element;
        }

        protected override ObservationInterpolation<TotalStationObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<TotalStationObservation>(Interpolate);
            }
        }


        /// <summary>
        /// Public and static so the same time lookup can be used without a formatter instance.
        /// </summary>
        public static TotalStationObservation Interpolate(TimeSpan systemTime, IList<TotalStationObservation> observations)
        { 
            // An empty list, or a time before the first or after the last sample, gives an invalid
            // observation for that time. Only the end points are compared, so the list must be
            // sorted by SystemTime.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)     
                return TotalStationObservation.GetInvalid(systemTime);

            var next = GetNext(systemTime, observations);
            var after = observations.ElementAt(next);

            // Exact matches skip interpolation. Otherwise the result is blended between the
            // previous sample and this one, or this one is used alone when there is no previous
            // sample.
            if (after.SystemTime == systemTime)
                return after;

            var before = GetPrevious(next,observations);

            if (before != null)
                return before.Lerp(after, systemTime);

            return after;
        }

        protected override CompoundObservationFormatter<TotalStationObservation> CompoundObservationFormatter
        {
            get
            {
                // A new formatter is built on each read, over the current OutputItems.
                return CreateFormatter(OutputItems);
            }
        }

        protected override void SetupExistingItems()
        {
            // Every item already in the list, angle items included, has its FormatOptions replaced
            // with the distance format table.
            foreach (var item in OutputItems)
            {
                item.FormatOptions = DistanceFormatter.FormatOptions;
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Items are added in the order their columns are printed. With these defaults only the
            // three measurements are output, and their three accuracies start hidden.
            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = "Slope Distance",
                Output = true,
                Type = OutputItem.SlopeDistance,
                Alignment = null,
                Units = (int)Length.DistanceUnitOfMeasureCode,
                Format = Length.DisplayDistanceValueFormat,
                FormatOptions = DistanceFormatter.FormatOptions
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = "Slope Distance Accuracy",
                Output = false,
                Type = OutputItem.SlopeDistanceAccuracy,
                Alignment = null,
                Units = (int)Length.DistanceUnitOfMeasureCode,
                Format = Length.DisplayDistanceValueFormat,
                FormatOptions = DistanceFormatter.FormatOptions
            });

            // Angle items are plain FormattableItem entries with no unit setting, so
            // CreateFormatter never converts them.
            OutputItems.Add(new FormattableItem()
            {
                Type = OutputItem.VerticalAngle,
                HeaderName = "Vertical Angle",
                Output = true,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = PitchRollFormatter.FormatOptions
            });

            OutputItems.Add(new FormattableItem()
            {
                Type = OutputItem.VerticalAngleAccuracy,
                HeaderName = "Vertical Angle Accuracy",
                Output = false,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = PitchRollFormatter.FormatOptions
            });

            OutputItems.Add(new FormattableItem()
            {
                Type = OutputItem.HorizontalAngle,
                HeaderName = "Horizontal Angle",
                Output = true,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = PitchRollFormatter.FormatOptions
            });

            OutputItems.Add(new FormattableItem()
            {
                Type = OutputItem.HorizontalAngleAccuracy,
                HeaderName = "Horizontal Angle Accuracy",
                Output = false,
                Alignment = null,
                Format = Angle.DefaultDisplayValueFormat,
                FormatOptions = PitchRollFormatter.FormatOptions
            });
        }


        /// <summary>
        /// configItems is filtered again on each call. An item's Output flag therefore takes effect
        /// for every observation formatted after it changes. With the default items, a single
        /// observation yields three strings, in this order: slope distance, vertical angle,
        /// horizontal angle.
        /// </summary>
        public static CompoundObservationFormatter<TotalStationObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<TotalStationObservation>((obs) =>
            {
                var values = new List<string>();
                foreach (var item in configItems.Where((item)=>{ return item.Output;}))
                {
                    if (item.Type == OutputItem.SlopeDistance)
                    {
                        // A null SelectedUnit prints the distance in whatever unit the observation
                        // holds. Otherwise the value is converted to the selected length unit
                        // first.
                        if (item.SelectedUnit != null)
                        {
                            values.Add(obs.SlopeDistance.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                        }
                        else
                        {
                            values.Add(obs.SlopeDistance.ToString(item.Format));
                        }
                    }
                    else if (item.Type == OutputItem.SlopeDistanceAccuracy)
                    {
                        if (item.SelectedUnit != null)
                        {
                            values.Add(obs.SlopeDistanceAccuracy.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                        }
                        else
                        {
                            values.Add(obs.SlopeDistanceAccuracy.ToString(item.Format));
                        }
                    }
                    else if (item.Type == OutputItem.VerticalAngle)
                    {
                        values.Add(obs.VerticalAngle.ToString(item.Format));
                    }
                    else if (item.Type == OutputItem.VerticalAngleAccuracy)
                    {
                        values.Add(obs.VerticalAngleAccuracy.ToString(item.Format));
                    }
                    else if (item.Type == OutputItem.HorizontalAngle)
                    {
                        values.Add(obs.HorizontalAngle.ToString(item.Format));
                    }
                    else if (item.Type == OutputItem.HorizontalAngleAccuracy)
                    {
                        // An output item whose Type matches none of these branches adds no string.
                        // The list can then be shorter than the number of items marked for output.
                        values.Add(obs.HorizontalAngleAccuracy.ToString(item.Format));
                    }
                }
                return values;
            });
        }
    }
}
