/*
 * The formatter supplies three things to its MultiFormatter base. The interpolator returns invalid
 * velocities outside the recorded span, the exact observation on a time match, and otherwise a
 * blend of the two neighbouring observations. The setup methods create the six output columns, or
 * refresh the options of columns loaded from XML. CreateFormatter turns each observation into one
 * string per enabled velocity column, in the selected speed unit.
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
    /// Exposes recorded linear velocities and their accuracies as six text columns, three axes
    /// then three accuracies, in the project's speed unit.
    /// </summary>
    internal class LinearVelocityFormatter : MultiFormatter<LinearVelocityObservation, LinearVelocityObs>
    {
        public LinearVelocityFormatter(QueryDataSourceProvider<LinearVelocityObservation> provider, bool headerIsFullPath = false)
            : base(provider, headerIsFullPath) { }
        public LinearVelocityFormatter(XElement element) : base(element) { }

        public override string DisplayName => Strings.LinearVelocityFormatter;

        /// <summary>
        /// The getter builds a new interpolation object on every access.
        /// </summary>
        protected override ObservationInterpolation<LinearVelocityObservation> Interpolator => new ObservationInterpolation<LinearVelocityObservation>((systemTime, observations) =>
        {
            // Outside the recorded span the velocities are invalid rather than extrapolated.
            if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
            {
                return new LinearVelocityObservation(systemTime, ReferenceFrame.Body, Speed.Invalid, Speed.Invalid, Speed.Invalid);
            }

            // The span check above guarantees a first observation at or after systemTime, so next
            // indexes the bracketing right-hand observation.
            var next = GetNext(systemTime, observations);
            var nextObs = observations[next];
            if (nextObs.SystemTime == systemTime)
            {
                return nextObs;
            }

            var prevObs = GetPrevious(next, observations);
            // The blend uses the observations on either side of systemTime.
            return prevObs != null ? prevObs.Lerp(nextObs, systemTime) : nextObs;
        });

        protected override CompoundObservationFormatter<LinearVelocityObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);

        /// <summary>
        /// Items and Headers are parallel arrays: Headers[i] labels Items[i], so their order and
        /// length must match.
        /// </summary>
        private static readonly OutputItem[] Items =
        {
            OutputItem.VelocityX, OutputItem.VelocityY, OutputItem.VelocityZ,
            OutputItem.XVelocitySigma, OutputItem.YVelocitySigma, OutputItem.ZVelocitySigma
        };

        private static readonly string[] Headers = { "Velocity X", "Velocity Y", "Velocity Z", "SigmaVelocity X", "SigmaVelocity Y", "SigmaVelocity Z" };

        protected override void SetupExistingItems()
        {
            // Only loaded items whose type is one of the six velocity types get the options; any
            // other items are left as they are.
            foreach (var item in OutputItems.Where(i => Items.Contains(i.Type)))
            {
                item.FormatOptions = Formatter.LinarFormatOptions;
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Stays 0 when there is no configuration or no preferences, so the columns then use
            // the speed unit with value 0.
            var uom = 0;
            var config = IoC.Get<IProjectConfiguration>();
            if (config != null && config.Preferences != null)
            {
                uom = (int)config.Preferences.SpeedUoM;
            }

            for (var i = 0; i < Items.Length; i++)
            {
                OutputItems.Add(new SpeedFormattableItem
                {
                    HeaderName = headerIsFullPath ? Name + "/" + Headers[i] : Headers[i],
                    Output = true,
                    Type = Items[i],
                    Alignment = null,
                    Format = SpeedPreferences.DisplaySpeedValueFormat,
                    FormatOptions = Formatter.LinarFormatOptions,
                    Units = uom
                });
            }
        }

        public static CompoundObservationFormatter<LinearVelocityObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<LinearVelocityObservation>(obs =>
            {
                var result = new List<string>();
                // configItems is filtered again for every observation, so changes to Output made
                // after creation affect later rows.
                foreach (var item in configItems.Where(s => s.Output))
                {
                    Speed? value = null;
                    switch (item.Type)
                    {
                        case OutputItem.VelocityX: value = obs.XVelocity; break;
                        case OutputItem.VelocityY: value = obs.YVelocity; break;
                        case OutputItem.VelocityZ: value = obs.ZVelocity; break;
                        case OutputItem.XVelocitySigma: value = obs.XVelocitySigma; break;
                        case OutputItem.YVelocitySigma: value = obs.YVelocitySigma; break;
                        case OutputItem.ZVelocitySigma: value = obs.ZVelocitySigma; break;
                        // Items of other types produce no column, so the row has one string per
                        // enabled velocity item.
                        default: continue;
                    }
                    // A null SelectedUnit becomes the default SpeedUnit. Invalid speeds print as
                    // "--".
                    result.Add(value.Value.IsValid
                        ? value.Value.ToUnitType((SpeedUnit)item.SelectedUnit.GetValueOrDefault()).ToString(item.Format)
                        : "--");
                }
                return result;
            });
        }
    }
}
