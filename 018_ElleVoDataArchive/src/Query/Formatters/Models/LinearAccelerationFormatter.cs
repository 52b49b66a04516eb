/*
 * Turns linear acceleration observations into rows of text for archive queries, one string per
 * enabled output item. A new formatter gets six items: the X, Y and Z accelerations and their
 * sigmas, in the acceleration unit from project preferences. Every item of these types takes its
 * format choices from the shared FormatOptions array. The interpolator returns an exact sample, a
 * blend of its neighbours or an invalid placeholder. CreateFormatter writes "--" for any invalid
 * value, so each enabled item of these types yields exactly one string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// The output items, Name and the neighbour lookups are inherited from MultiFormatter, and the
    /// class otherwise defines its own items, interpolation and column mapping.
    /// </summary>
    internal class LinearAccelerationFormatter : MultiFormatter<LinearAccelerationObservation, LinearAccelerationObs>
    {
        public LinearAccelerationFormatter(QueryDataSourceProvider<LinearAccelerationObservation> provider, bool headerIsFullPath = false)
            : base(provider, headerIsFullPath) { }
        public LinearAccelerationFormatter(XElement element) : base(element) { }

        /// <summary>
        /// Adds nothing to the base serialization; the element name is simply forwarded.
        /// </summary>
        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName => Strings.LinearAccelerationFormatter;

        /// <summary>
        /// Outside the recorded span, or with no observations, the result carries invalid
        /// accelerations in the vessel reference frame; the three-value constructor leaves the
        /// accuracies to its own defaults.
        /// </summary>
        protected override ObservationInterpolation<LinearAccelerationObservation> Interpolator => new ObservationInterpolation<LinearAccelerationObservation>((systemTime, observations) =>
        {
            // Because the first and last samples act as the span bounds, observations must be in
            // ascending SystemTime order. With samples at 10 s and 20 s, a request at 25 s gets
            // the placeholder, while one at exactly 20 s passes on to the exact-match check below.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new LinearAccelerationObservation(systemTime, ReferenceFrame.Vessel, LinearAcceleration.Invalid, LinearAcceleration.Invalid, LinearAcceleration.Invalid);
            }

            // The index from GetNext is used both to fetch the candidate sample and, if the time
            // is not an exact match, to find the sample before it.
            var next = GetNext(systemTime, observations);
            var nextObs = observations.ElementAt(next);

            if (nextObs.SystemTime == systemTime)
            {
                return nextObs;
            }

            var prevObs = GetPrevious(next, observations);

            if (prevObs != null)
            {
                // Lerp blends the earlier and later samples at the requested time.
                return prevObs.Lerp(nextObs, systemTime);
            }

            // Without an earlier sample, the later one stands in unchanged, carrying its own
            // timestamp rather than systemTime.
            return nextObs;
        });

        /// <summary>
        /// A fresh mapping over the live OutputItems list is built on every read.
        /// </summary>
        protected override CompoundObservationFormatter<LinearAccelerationObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);



        /// <summary>
        /// Acceleration items get this class's own FormatOptions rather than the distance list;
        /// items of other types are left as they are.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (var item in OutputItems)
            {
                switch (item.Type)
                {
                    case OutputItem.LinearAccelerationX:
                    case OutputItem.LinearAccelerationY:
                    case OutputItem.LinearAccelerationZ:
                    case OutputItem.LinearAccelerationSigmaX:
                    case OutputItem.LinearAccelerationSigmaY:
                    case OutputItem.LinearAccelerationSigmaZ:
                        item.FormatOptions = FormatOptions;
                        break;
                    default:
                        break;
                }
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Unit 0 is used when no configuration or preferences are available. The preference
            // enum is kept as an int on each item.
            var accelerationUnit = 0;
            var projConfig = IoC.Get<IProjectConfiguration>();
            if (projConfig != null && projConfig.Preferences != null)
            {
                accelerationUnit = (int)projConfig.Preferences.LinearAccelerationUoM;
            }

            // The order of these additions fixes the column order in CreateFormatter. With
            // headerIsFullPath set and a Name of "Accel", this header becomes "Accel/Acceleration
            // X".
            OutputItems.Add(new LinearAccelerationFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "Acceleration X" : "Acceleration X",
                Output = true,
                Type = OutputItem.LinearAccelerationX,
                Alignment = null,
                Format = LinearAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = accelerationUnit
            });

            OutputItems.Add(new LinearAccelerationFormattableItem()
            {
                Type = OutputItem.LinearAccelerationY,
                HeaderName = headerIsFullPath ? Name + "/" + "Acceleration Y" : "Acceleration Y",
                Output = true,
                Alignment = null,
                Format = LinearAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = accelerationUnit
            });

            OutputItems.Add(new LinearAccelerationFormattableItem()
            {
                Type = OutputItem.LinearAccelerationZ,
                HeaderName = headerIsFullPath ? Name + "/" + "Acceleration Z" : "Acceleration Z",
                Output = true,
                Alignment = null,
                Format = LinearAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = accelerationUnit
            });

            // The sigma items are created with the same format, options and unit as the
            // acceleration values they accompany.
            OutputItems.Add(new LinearAccelerationFormattableItem()
            {
                HeaderName = headerIsFullPath ? Name + "/" + "SigmaAcceleration X" : "SigmaAcceleration X",
                Output = true,
                Type = OutputItem.LinearAccelerationSigmaX,
                Alignment = null,
                Format = LinearAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = accelerationUnit
            });

            OutputItems.Add(new LinearAccelerationFormattableItem()
            {
                Type = OutputItem.LinearAccelerationSigmaY,
                HeaderName = headerIsFullPath ? Name + "/" + "SigmaAcceleration Y" : "SigmaAcceleration Y",
                Output = true,
                Alignment = null,
                Format = LinearAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = accelerationUnit
            });

            OutputItems.Add(new LinearAccelerationFormattableItem()
            {
                Type = OutputItem.LinearAccelerationSigmaZ,
                HeaderName = headerIsFullPath ? Name + "/" + "SigmaAcceleration Z" : "SigmaAcceleration Z",
                Output = true,
                Alignment = null,
                Format = LinearAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = accelerationUnit
            });
        }
        /// <summary>
        /// Static initialization runs before any instance exists, so the array is ready when the
        /// setup methods read it. One array instance is assigned to every acceleration item, new or
        /// existing, so a change to its contents shows in all of them. It holds patterns with and
        /// without a u token, in ungrouped form and in comma-first and dot-first grouped variants.
        /// </summary>
        public static string[] FormatOptions =
            {
                 "0", "0.0", "0.00", "0.000",
                 "u", "0 u", "0.0 u", "0.00 u", "0.000 u",
                 "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u",
                 "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u",
                 "#,##0", "#,##0.0", "#,##0.00", "#,##0.000",
                 "#.##0", "#.##0,0", "#.##0,00", "#.##0,000"
            };

        /// <summary>
        /// Each call of the returned delegate re-reads configItems, skips items without Output and
        /// adds nothing for types outside the six cases. Every valid value, sigma included, is
        /// converted to the item's SelectedUnit and then formatted with the item's Format.
        /// </summary>
        public static CompoundObservationFormatter<LinearAccelerationObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<LinearAccelerationObservation>(new Func<LinearAccelerationObservation, IEnumerable<string>>(obs =>
            {
                var result = new List<string>();

                foreach (FormattableItem item in configItems.Where(s => s.Output))
                {
                    switch (item.Type)
                    {
                        case OutputItem.LinearAccelerationX:
                            // An invalid value, such as those in the interpolator's placeholder,
                            // is written as "--". The gap stays visible and the row length is
                            // unchanged.
                            if (obs.XAcceleration.IsValid)
                                result.Add(obs.XAcceleration.ToUnitType((LinearAccelerationUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add("--");
                            break;

                        case OutputItem.LinearAccelerationY:
                            if (obs.YAcceleration.IsValid)
                                result.Add(obs.YAcceleration.ToUnitType((LinearAccelerationUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add("--");
                            break;
                        case OutputItem.LinearAccelerationZ:
                            if (obs.ZAcceleration.IsValid)
                                result.Add(obs.ZAcceleration.ToUnitType((LinearAccelerationUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add("--");
                            break;
                        case OutputItem.LinearAccelerationSigmaX:
                            // Sigmas are plain values with their own IsValid flag, not nullable,
                            // so each of the six columns is judged on its own.
                            if (obs.XAccelerationSigma.IsValid)
                                result.Add(obs.XAccelerationSigma.ToUnitType((LinearAccelerationUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add("--");
                            break;
                        case OutputItem.LinearAccelerationSigmaY:
                            if (obs.YAccelerationSigma.IsValid)
                                result.Add(obs.YAccelerationSigma.ToUnitType((LinearAccelerationUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add("--");
                            break;
                        case OutputItem.LinearAccelerationSigmaZ:
                            if (obs.ZAccelerationSigma.IsValid)
                                result.Add(obs.ZAccelerationSigma.ToUnitType((LinearAccelerationUnit)item.SelectedUnit.Value).ToString(item.Format));
                            else
                                result.Add("--");
                            break;

                    }
                }

                return result;
            }));
        }
    }
}
