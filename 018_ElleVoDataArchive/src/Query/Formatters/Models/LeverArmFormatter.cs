/*
 * Turns lever arm observations into rows of text, one string per enabled output item. A new
 * formatter gets six items: X, Y, Z and their accuracies, in the distance unit from project
 * preferences. An existing item set only has its format options refreshed. The interpolator gives
 * an observation for any requested time, either by returning an exact sample or by blending the
 * two around it. CreateFormatter then maps that observation to strings in the order of the item
 * list and leaves missing accuracies blank.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Caliburn.Micro;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.Configuration;
using ElleVo.DataArchive.Query.Models;
using ElleVo.NavViewCore.Observations;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;

namespace ElleVo.DataArchive.Query.Formatters.Models
{
    /// <summary>
    /// The output items, Name and the neighbour lookups GetNext and GetPrevious used below are
    /// inherited from MultiFormatter.
    /// </summary>
    internal class LeverArmFormatter : MultiFormatter<LeverArmObservation, LeverArmObs>
    {
        public LeverArmFormatter(QueryDataSourceProvider<LeverArmObservation> provider, bool headerIsFullPath = false)
            : base(provider, headerIsFullPath) { }
        public LeverArmFormatter(XElement element) : base(element) { }

        public override string DisplayName => Strings.LeverArmFormatter;

        /// <summary>
        /// A new interpolation object is built on every read. The range test treats the first and
        /// last observations as the bounds of the recorded span, so the sequence must be in
        /// ascending SystemTime order.
        /// </summary>
        protected override ObservationInterpolation<LeverArmObservation> Interpolator => new ObservationInterpolation<LeverArmObservation>((systemTime, observations) =>
        {
            // With samples at 10 s and 20 s, a request at 5 s or 25 s lands here and gets invalid
            // lengths and null accuracies, stamped with the requested time.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new LeverArmObservation(systemTime, Length.Invalid, Length.Invalid, Length.Invalid, null, null, null);
            }

            var next = GetNext(systemTime, observations);
            var nextObs = observations.ElementAt(next);

            // An exact time match is returned as is, so no blend is computed.
            if (nextObs.SystemTime == systemTime)
            {
                return nextObs;
            }

            // GetPrevious works from the index found above, not from the time itself.
            var prevObs = GetPrevious(next, observations);

            if (prevObs != null)
            {
                return prevObs.Lerp(nextObs, systemTime);
            }

            // With no earlier sample, the later one is used unchanged and keeps its own timestamp
            // rather than systemTime.
            return nextObs;
        });

        /// <summary>
        /// Rebuilt from the live OutputItems on every read, so the columns follow the item list as
        /// it stands at that moment.
        /// </summary>
        protected override CompoundObservationFormatter<LeverArmObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);



        /// <summary>
        /// Only the six lever arm item types get the distance option list; items of any other type
        /// keep whatever options they had.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (var item in OutputItems)
            {
                switch (item.Type)
                {
                    case OutputItem.LeverArmX:
                    case OutputItem.LeverArmY:
                    case OutputItem.LeverArmZ:
                    case OutputItem.LeverArmSigmaX:
                    case OutputItem.LeverArmSigmaY:
                    case OutputItem.LeverArmSigmaZ:
                        item.FormatOptions = DistanceFormatter.FormatOptions;
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Unit 0 is used when the container gives no configuration or its preferences are
            // null. The preference enum is stored as an int on each item.
            var distanceUnit = 0;
            var projConfig = IoC.Get<IProjectConfiguration>();
            if (projConfig != null && projConfig.Preferences != null)
            {
                distanceUnit = (int)projConfig.Preferences.DistanceUoM;
            }

            // The order of these six additions is also the column order, because CreateFormatter
            // walks the list in order. With headerIsFullPath set and a Name of "Arm", this header
            // is "Arm/X"; otherwise it is just "X".
            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "X" : "X",
                Output = true,
                Type = OutputItem.LeverArmX,
                Alignment = null,
                Format = Length.DisplayDistanceFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                Units = distanceUnit
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "Y" : "Y",
                Output = true,
                Type = OutputItem.LeverArmY,
                Alignment = null,
                Format = Length.DisplayDistanceFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                Units = distanceUnit
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "Z" : "Z",
                Output = true,
                Type = OutputItem.LeverArmZ,
                Alignment = null,
                Format = Length.DisplayDistanceFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                Units = distanceUnit
            });

            // The accuracy items are created with the same format, options and unit as the X, Y
            // and Z items.
            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "Accuracy X" : "Accuracy X",
                Output = true,
                Type = OutputItem.LeverArmSigmaX,
                Alignment = null,
                Format = Length.DisplayDistanceFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                Units = distanceUnit
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "Accuracy Y" : "Accuracy Y",
                Output = true,
                Type = OutputItem.LeverArmSigmaY,
                Alignment = null,
                Format = Length.DisplayDistanceFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                Units = distanceUnit
            });

            OutputItems.Add(new LengthFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "Accuracy Z" : "Accuracy Z",
                Output = true,
                Type = OutputItem.LeverArmSigmaZ,
                Alignment = null,
                Format = Length.DisplayDistanceFormat,
                FormatOptions = DistanceFormatter.FormatOptions,
                Units = distanceUnit
            });

        }
        /// <summary>
        /// Being static, this needs no formatter instance and works from any item list. The
        /// returned delegate re-enumerates configItems for each observation and keeps only items
        /// with Output set. A type outside the six cases adds no string, so the row length equals
        /// the number of enabled lever arm items.
        /// </summary>
        public static CompoundObservationFormatter<LeverArmObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<LeverArmObservation>(new Func<LeverArmObservation, IEnumerable<string>>(obs =>
            {
                var result = new List<string>();

                foreach (FormattableItem item in configItems.Where(s => s.Output))
                {
                    switch (item.Type)
                    {
                        case OutputItem.LeverArmX:
                            // With a selected unit, the value is converted before being formatted
                            // with the item's Format. Without one, it is formatted in the unit the
                            // observation already carries.
                            if (item.SelectedUnit != null)
                                result.Add(obs.X.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add(obs.X.ToString(item.Format));
                            break;
                        case OutputItem.LeverArmY:
                            if (item.SelectedUnit != null)
                                result.Add(obs.Y.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add(obs.Y.ToString(item.Format));
                            break;
                        case OutputItem.LeverArmZ:
                            if (item.SelectedUnit != null)
                                result.Add(obs.Z.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add(obs.Z.ToString(item.Format));
                            break;
                        case OutputItem.LeverArmSigmaX:
                            // A missing accuracy still adds an empty string, so every later value
                            // keeps the same position in the row as when accuracies are present.
                            if (!obs.XSigma.HasValue)
                                result.Add(string.Empty);
                            else
                            {
                                if (item.SelectedUnit != null)
                                    result.Add(obs.XSigma.Value.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                                else
                                    result.Add(obs.XSigma.Value.ToString(item.Format));
                            }
                            break;
                        case OutputItem.LeverArmSigmaY:
                            if (!obs.YSigma.HasValue)
                                result.Add(string.Empty);
                            else
                            {
                                if (item.SelectedUnit != null)
                                    result.Add(obs.YSigma.Value.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                                else
                                    result.Add(obs.YSigma.Value.ToString(item.Format));
                            }
                            break;
                        case OutputItem.LeverArmSigmaZ:
                            if (!obs.ZSigma.HasValue)
                                result.Add(string.Empty);
                            else
                            {
                                if (item.SelectedUnit != null)
                                    result.Add(obs.ZSigma.Value.ToUnitType((LengthUnit)item.SelectedUnit.Value).ToString(item.Format));
                                else
                                    result.Add(obs.ZSigma.Value.ToString(item.Format));
                            }
                            break;

                    }
                }

                return result;
            }));
        }

    }
}
