/*
 * Formats USBL subsea position observations into text columns for archive queries. SetupNewItems
 * builds the default column list of code, X, Y, Z and accuracy, and SetupExistingItems resets the
 * format options of items already present. The CompoundObservationFormatter property hands those
 * OutputItems to the static CreateFormatter, which turns one observation into a list of strings,
 * one per output column. The Interpolator supplies an observation for a requested system time from
 * the stored observations around it. It clamps to the ends of the series and interpolates linearly
 * in between.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

using ElleVo.Common;
using static ElleVo.Common.Extensions.XLinq;
using ElleVo.Common.Units;

using ElleVo.DataArchive.DataModels;

using ElleVo.NavViewCore.Observations;


namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// Subsea position formatter for USBL observations.
    /// </summary>
    public class UsblFormatter : MultiFormatter<UsblObservation, UsblObs>
    {
        /// <summary>
        /// Default constructor for database formatters
        /// </summary>
        public UsblFormatter(QueryDataSourceProvider<UsblObservation> provider, bool headerIsFullpath = false) 
            : base(provider, headerIsFullpath) { }

        /// <summary>
        /// Default constructor from an xml element
        /// </summary>
        public UsblFormatter(XElement element) : base(element) { }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName
        {
            // The display name is read from the localized string resources rather than held as a
            // literal.
            get { return LocalizedResources.Strings.UsblFormatter; }
        }

        protected override ObservationInterpolation<UsblObservation> Interpolator
        {
            get
            {
                // A new interpolation delegate is built on each read of the property, and it keeps
                // no state between calls.
                return new ObservationInterpolation<UsblObservation>((systemTime, observations) =>
                {
                    if (!observations.Any())
                    {
                        // With no observations at all, the result is a placeholder with code B00
                        // and every length invalid, stamped with the requested time.
                        return new UsblObservation(systemTime, "B00", Length.Invalid, Length.Invalid, Length.Invalid, Length.Invalid);
                    }
                    var first = observations.First().SystemTime;
                    // Times before the first or after the last observation are clamped to that end
                    // observation rather than marked invalid, so the result then carries the end
                    // observation's time, not the requested one.
                    if (systemTime < first)
                    {
                        return observations.First();
                    }
                    var last = observations.Last().SystemTime;
                    if (systemTime > last)
                    {
                        return observations.Last();
                    }
                    // The index from GetNext selects the right-hand neighbour, and an exact time
                    // match is returned unchanged without interpolation.
                    var next = GetNext(systemTime, observations);
                    var right = observations.ElementAt(next);
                    if (right.SystemTime == systemTime)
                    {
                        return right;
                    }
                    var left = GetPrevious(next, observations);
                    if (left == null && right != null)
                    {
                        return right;
                    }
                    if (left != null && right == null)
                    {
                        return left;
                    }
                    if (left == null && right == null)
                    {
                        return new UsblObservation(systemTime, "B00", Length.Invalid, Length.Invalid, Length.Invalid, Length.Invalid);
                    }
                    // X, Y, Z and accuracy each move from left toward right by the same Ratio. For
                    // example, left X 10 m, right X 20 m and a ratio of 0.25 give 10 + 10 × 0.25 =
                    // 12.5 m. Differences are taken in metres and added back as lengths.
                    var ratio = Ratio(systemTime, left, right);
                    var dxDelta = right.XValue.Metres - left.XValue.Metres;
                    var dyDelta = right.YValue.Metres - left.YValue.Metres;
                    var dzDelta = right.ZValue.Metres - left.ZValue.Metres;
                    var acDelta = right.Accuracy.Metres - left.Accuracy.Metres;
                    var dx = left.XValue + Length.FromMetres(dxDelta * ratio);
                    var dy = left.YValue + Length.FromMetres(dyDelta * ratio);
                    var dz = left.ZValue + Length.FromMetres(dzDelta * ratio);
                    var ac = left.Accuracy + Length.FromMetres(acDelta * ratio);
                    // The code is not interpolated: the left observation's code is carried into
                    // the result.
                    return new UsblObservation(systemTime, left.Code, dx, dy, dz, ac);
                });
            }
        }

        protected override CompoundObservationFormatter<UsblObservation> CompoundObservationFormatter
        {
            get
            {
                return CreateFormatter(OutputItems);
            }
        }

        protected override void SetupExistingItems()
        {
            // Every existing item, the Code column included, gets the distance format options
            // whatever its type.
            foreach (var item in OutputItems)
            {
                item.FormatOptions = DistanceFormatter.FormatOptions;
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Columns are added in the order Code, X, Y, Z, Accuracy. With headerIsFullPath each
            // header is prefixed with Name and a slash, such as Name + "/X Value". The length
            // columns start with both Units and SelectedUnit set to the distance unit of measure
            // code.
            OutputItems.Add(new StringFormattableItem { HeaderName = headerIsFullPath ? Name + "/Code" : "Code", Output = true, Type = OutputItem.Code, Alignment = null });
            OutputItems.Add(new LengthFormattableItem { HeaderName = headerIsFullPath ? Name + "/X Value" : "X Value", Output = true, Type = OutputItem.XValue, Alignment = null, Units = (int)Length.DistanceUnitOfMeasureCode, Format = Length.DisplayDistanceValueFormat, FormatOptions = DistanceFormatter.FormatOptions, SelectedUnit = (int)Length.DistanceUnitOfMeasureCode });
            OutputItems.Add(new LengthFormattableItem { HeaderName = headerIsFullPath ? Name + "/Y Value" : "Y Value", Output = true, Type = OutputItem.YValue, Alignment = null, Units = (int)Length.DistanceUnitOfMeasureCode, Format = Length.DisplayDistanceValueFormat, FormatOptions = DistanceFormatter.FormatOptions, SelectedUnit = (int)Length.DistanceUnitOfMeasureCode });
            OutputItems.Add(new LengthFormattableItem { HeaderName = headerIsFullPath ? Name + "/Z Value" : "Z Value", Output = true, Type = OutputItem.ZValue, Alignment = null, Units = (int)Length.DistanceUnitOfMeasureCode, Format = Length.DisplayDistanceValueFormat, FormatOptions = DistanceFormatter.FormatOptions, SelectedUnit = (int)Length.DistanceUnitOfMeasureCode });
            OutputItems.Add(new LengthFormattableItem { HeaderName = headerIsFullPath ? Name + "/Accuracy" : "Accuracy", Output = true, Type = OutputItem.Accuracy, Alignment = null, Units = (int)Length.DistanceUnitOfMeasureCode, Format = Length.DisplayDistanceValueFormat, FormatOptions = DistanceFormatter.FormatOptions, SelectedUnit = (int)Length.DistanceUnitOfMeasureCode });
        }

        public static CompoundObservationFormatter<UsblObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<UsblObservation>(obs =>
            {
                var items = new List<string>();
                // Only items with Output set are visited, in their configured order. Each known
                // type appends one string, so the returned list lines up with the output headers,
                // and an item of any other type adds nothing.
                foreach (var i in configItems.Where(s => s.Output))
                {
                    if (i.Type == OutputItem.Code)
                    {
                        items.Add(obs.Code);
                    }
                    if (i.Type == OutputItem.XValue)
                    {
                        // A SelectedUnit converts the length to that unit before formatting;
                        // without one, the length is formatted in the unit it already has.
                        if (i.SelectedUnit != null)
                        {
                            items.Add(obs.XValue.ToUnitType((LengthUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add(obs.XValue.ToString(i.Format));
                        }
                    }
                    if (i.Type == OutputItem.YValue)
                    {
                        if (i.SelectedUnit != null)
                        {
                            items.Add(obs.YValue.ToUnitType((LengthUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add(obs.YValue.ToString(i.Format));
                        }
                    }
                    // Z and Accuracy share one if/else chain, while Code, X and Y are tested
                    // separately. Each item has a single Type, so at most one branch adds a string
                    // per item.
                    if (i.Type == OutputItem.ZValue)
                    {
                        if (i.SelectedUnit != null)
                        {
                            items.Add(obs.ZValue.ToUnitType((LengthUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add(obs.ZValue.ToString(i.Format));
                        }
                    }
                    else if (i.Type == OutputItem.Accuracy)
                    {
                        if (i.SelectedUnit != null)
                        {
                            items.Add(obs.Accuracy.ToUnitType((LengthUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add(obs.Accuracy.ToString(i.Format));
                        }
                    }
                }
                return items;
            });
        }
    }
}
