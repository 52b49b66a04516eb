/*
 * Formats relative position observations into a row of text columns: X, Y and Z offsets, their
 * per-axis accuracies and a radius, each a Length. A new formatter gets seven output items from
 * SetupNewItems, while one restored from XML only has its format options refreshed by
 * SetupExistingItems. At a requested time the Interpolator picks or blends stored observations.
 * The formatter from CreateFormatter then turns the result into one string per enabled output
 * item, in item-list order, converting to each item's selected length unit when one is set.
 */
using System;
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
    class RelativePositionFormatter : MultiFormatter<RelativePositionObservation, RelativePositionObs>
    {
        public RelativePositionFormatter(QueryDataSourceProvider<RelativePositionObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath)
        {
        }

        public RelativePositionFormatter(XElement element) : base(element)
        {
        }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName => Strings.RelativePositionFormatter;

        /// <summary>
        /// A new interpolator is built on each read of the property. The lambda treats the
        /// observations as time ordered, since it checks only the first and last times to decide
        /// whether the request is in range.
        /// </summary>
        protected override ObservationInterpolation<RelativePositionObservation> Interpolator => new ObservationInterpolation<RelativePositionObservation>(
            (systemTime, observations) =>
            {
                // An empty list, or a time before the first or after the last observation, gives
                // an observation at that time with every Length argument set to Length.Invalid
                // instead of an extrapolated value. For example, data from 10 s to 20 s and a
                // request at 25 s yields invalid lengths.
                if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                {
                    return new RelativePositionObservation(systemTime, Length.Invalid, Length.Invalid, Length.Invalid);
                }

                // The index from GetNext is used as the observation at or after the requested
                // time, and an exact time match is returned as is, with no blending.
                var next = Formatter<RelativePositionObservation, RelativePositionObs>.GetNext(systemTime, observations);
                var nextObservation = observations.ElementAt(next);
                if (nextObservation.SystemTime == systemTime)
                {
                    return nextObservation;
                }

                // GetPrevious looks back from that index. When it finds an observation, the two
                // are blended by Lerp at systemTime, so a request at 11 s between samples at 10 s
                // and 12 s lands halfway. When it returns null, the next observation is used
                // unchanged.
                var previousObservation = GetPrevious(next, observations);
                if (previousObservation != null)
                {
                    return previousObservation.Lerp(nextObservation, systemTime);
                }

                return nextObservation;
            });

        /// <summary>
        /// Rebuilt from the current OutputItems on each read, so later changes to the item list or
        /// its flags appear in the next formatter fetched.
        /// </summary>
        protected override CompoundObservationFormatter<RelativePositionObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);

        /// <summary>
        /// Items restored from a saved configuration keep their header, type, unit and format. Only
        /// FormatOptions is reset to the shared distance options.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (var c in OutputItems)
            {
                c.FormatOptions = DistanceFormatter.FormatOptions;
            }
        }

        /// <summary>
        /// Adds seven default columns in display order: X, Y, Z, accuracy X, Y, Z, then radius. All
        /// are enabled and use the current default distance unit and format. With headerIsFullPath
        /// true, each header is prefixed with this formatter's Name and a slash, so a Name of Pos
        /// gives Pos/X Value.
        /// </summary>
        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Read once so every item starts with the same format and unit code. The unit code is
            // stored as an int and cast back to LengthUnit when formatting.
            var distanceDefaultFormat = Length.DisplayDistanceValueFormat;
            var distanceDefaultUnit = (int)Length.DistanceUnitOfMeasureCode;

            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/X Value" : "X Value",
                Output = true,
                Type = OutputItem.XValue,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Y Value" : "Y Value",
                Output = true,
                Type = OutputItem.YValue,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Z Value" : "Z Value",
                Output = true,
                Type = OutputItem.ZValue,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Accuracy X" : "Accuracy X",
                Output = true,
                Type = OutputItem.AccuracyX,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Accuracy Y" : "Accuracy Y",
                Output = true,
                Type = OutputItem.AccuracyY,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Accuracy Z" : "Accuracy Z",
                Output = true,
                Type = OutputItem.AccuracyZ,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
            OutputItems.Add(new LengthFormattableItem
            {
                HeaderName = headerIsFullPath ? $"{Name}/Radius" : "Radius",
                Output = true,
                Type = OutputItem.Radius,
                Alignment = null,
                Units = distanceDefaultUnit,
                Format = distanceDefaultFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                SelectedUnit = distanceDefaultUnit
            });
        }

        /// <summary>
        /// Static, so a formatter can be built from any item list. The returned delegate re-filters
        /// configItems for each observation, so it sees the Output flags as they are when it runs.
        /// It produces one string per enabled item of a known type, in list order, and a disabled
        /// item leaves no empty column. For example, items X, Y (off) and Radius give two strings,
        /// X then Radius.
        /// </summary>
        public static CompoundObservationFormatter<RelativePositionObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<RelativePositionObservation>(
                obs =>
                {
                    var sb = new List<string>();

                    foreach (var c in configItems.Where(s => s.Output))
                    {
                        // Each item has a single type, so although the X and Y tests stand apart
                        // from the later chain, an item still adds at most one string.
                        if (c.Type == OutputItem.XValue)
                        {
                            // With a selected unit, the length is converted using the int code
                            // cast to LengthUnit, then formatted with the item's Format. Without
                            // one, it is formatted in whatever unit the observation holds.
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.XValue.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.XValue.ToString(c.Format));
                            }
                        }

                        if (c.Type == OutputItem.YValue)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.YValue.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.YValue.ToString(c.Format));
                            }
                        }

                        // The Z test starts an if/else chain covering the accuracies and the
                        // radius, so at most one of those branches runs per item.
                        if (c.Type == OutputItem.ZValue)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.ZValue.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.ZValue.ToString(c.Format));
                            }
                        }
                        else if (c.Type == OutputItem.AccuracyX)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.AccuracyX.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.AccuracyX.ToString(c.Format));
                            }
                        }
                        else if (c.Type == OutputItem.AccuracyY)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.AccuracyY.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.AccuracyY.ToString(c.Format));
                            }
                        }
                        else if (c.Type == OutputItem.AccuracyZ)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.AccuracyZ.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.AccuracyZ.ToString(c.Format));
                            }
                        }
                        else if (c.Type == OutputItem.Radius)
                        {
                            if (c.SelectedUnit.HasValue)
                            {
                                sb.Add(obs.Radius.ToUnitType((LengthUnit)c.SelectedUnit.Value).ToString(c.Format));
                            }
                            else
                            {
                                sb.Add(obs.Radius.ToString(c.Format));
                            }
                        }
                    }

                    return sb;
                });
        }
    }
}
