/*
 * Formats surge and sway observations, two Length values, into one text column each. A new
 * formatter gets two default items, both enabled and using the current default distance unit and
 * format, while one loaded from XML only has its format options reset. At a requested time the
 * Interpolator picks or blends stored observations. The formatter from CreateFormatter then turns
 * the result into strings in item-list order, converting to each item's selected unit when one is
 * set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    class SurgeSwayFormatter : MultiFormatter<SurgeSwayObservation, SurgeSwayObs>
    {
        public SurgeSwayFormatter(QueryDataSourceProvider<SurgeSwayObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
        }

        public SurgeSwayFormatter(XElement element) : base(element)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName => Strings.SurgeSwayFormatter;

        /// <summary>
        /// A new interpolator is built on each read. An empty list, or a time outside the
        /// first-to-last range, gives both lengths as Length.Invalid at that time, and an exact
        /// time match is returned as is. Otherwise the previous observation is blended with the
        /// next by Lerp, so a request at 11 s between samples at 10 s and 12 s lands halfway. With
        /// no previous observation, the next one is returned unchanged.
        /// </summary>
        protected override ObservationInterpolation<SurgeSwayObservation> Interpolator => new ObservationInterpolation<SurgeSwayObservation>(
            (systemTime, observations) =>
            {
                if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                {
                    return new SurgeSwayObservation(systemTime, Length.Invalid, Length.Invalid);
                }

                var next = Formatter<SurgeSwayObservation, SurgeSwayObs>.GetNext(systemTime, observations);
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
        /// Rebuilt from OutputItems on each read, so edits to the items show in the next formatter
        /// fetched.
        /// </summary>
        protected override CompoundObservationFormatter<SurgeSwayObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);

        /// <summary>
        /// Saved items keep their header, type, unit and format; only FormatOptions is refreshed to
        /// the shared distance options.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (var c in OutputItems)
            {
                c.FormatOptions = DistanceFormatter.FormatOptions;
            }
        }

        /// <summary>
        /// Adds the Surge column, then the Sway column. With headerIsFullPath true, each header is
        /// prefixed by Name and a slash, so a Name of Hull gives Hull/Surge.
        /// </summary>
        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            var distanceDefaultFormat = Length.DisplayDistanceValueFormat;
            // The unit code is kept as an int in SelectedUnit and cast back to LengthUnit when
            // formatting.
            var distanceDefaultUnit = (int)Length.DistanceUnitOfMeasureCode;

            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Surge" : "Surge",
                Output = true,
                Type = OutputItem.Surge,
                Alignment = null,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                Type = OutputItem.Sway,
                HeaderName = headerIsFullPath ? $"{Name}/Sway" : "Sway",
                Output = true,
                Alignment = null,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
        }

        /// <summary>
        /// The delegate re-reads outputItems and their Output flags for each observation, adding
        /// one string per enabled Surge or Sway item in list order. Disabled items and other types
        /// add nothing, so items Surge (off) and Sway give a single string.
        /// </summary>
        public static CompoundObservationFormatter<SurgeSwayObservation> CreateFormatter(IEnumerable<FormattableItem> outputItems)
        {
            return new CompoundObservationFormatter<SurgeSwayObservation>(
                obs =>
                {
                    var sb = new List<string>();

                    foreach (var c in outputItems.Where(s => s.Output))
                    {
                        if (c.Type == OutputItem.Surge)
                        {
                            // A selected unit converts the length before formatting; without one,
                            // the value is formatted in the unit it already has.
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.Surge.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.Surge.ToString(c.Format));
                            }
                        }

                        else if (c.Type == OutputItem.Sway)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.Sway.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.Sway.ToString(c.Format));
                            }
                        }
                    }

                    return sb;
                });
        }
    }
}
