/*
 * Renders angular-velocity observations as text columns for a query. The interpolator returns an
 * observation for a requested time: either an exact sample, a blend of the two samples around that
 * time, or an all-invalid observation outside the data's span. CreateFormatter walks the enabled
 * items in OutputItems and writes one string per item of a known velocity type. SetupNewItems
 * seeds six columns, the three rates and their sigmas, in the project's preferred unit.
 * SetupExistingItems only reassigns format choices on items already present.
 */
using ElleVo.Configuration;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Common;
using ElleVo.Common.Charts;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;

namespace ElleVo.DataArchive.Query.Formatters.Models
{
    
    internal class AngularVelocityFormatter : MultiFormatter<AngularVelocityObservation, AngularVelocityObs>
    {
        public AngularVelocityFormatter(QueryDataSourceProvider<AngularVelocityObservation> provider, bool headerIsFullPath = false)
            : base(provider, headerIsFullPath)
        {
            
        }

        public AngularVelocityFormatter(XElement element):base(element)
        {
            

        }

        public override string DisplayName => Strings.AngularVelocityFormatter;

        /// <summary>
        /// Format choices given to every velocity and sigma item, whether new or already present.
        /// </summary>
        public static string[] FormatOptions = new[] { "0", "0.0", "0.00", "0.000", "u", "0 u", "0.0 u", "0.00 u", "0.000 u", "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u", "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u", "#,##0", "#,##0.0", "#,##0.00", "#,##0.000", "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        /// <summary>
        /// Rebuilt on every read of the property. The delegate answers a time request against a
        /// sequence of observations.
        /// </summary>
        protected override ObservationInterpolation<AngularVelocityObservation> Interpolator => new ObservationInterpolation<AngularVelocityObservation>((timespan, observations) =>
        {
            // The range check uses First and Last as the earliest and latest times, so it only
            // works on time-ordered input. An empty sequence is caught by Any before First runs.
            // For example, with samples from 5 s to 9 s, a request at 4 s returns the invalid
            // observation.
            if (!observations.Any() || observations.First().SystemTime > timespan || timespan > observations.Last().SystemTime)
            {
                // All three rates are Invalid, so the formatter prints "--" for them.
                return new AngularVelocityObservation(timespan, ReferenceFrame.Platform, AngularVelocity.Invalid, AngularVelocity.Invalid, AngularVelocity.Invalid);
            }
            
            var next = GetNext(timespan, observations);
            // The element at the index from GetNext is read with ElementAt, which enumerates the
            // sequence unless it is an indexed list.
            var nextObs = observations.ElementAt(next);
            // A sample at exactly the requested time is used without blending.
            if (nextObs.SystemTime == timespan)
                return nextObs;
            // The previous sample is found from the next one's index and may be null.
            var prev = GetPrevious(next, observations);

            if (prev != null)
            {
                
                // Lerp blends the two neighbouring samples at the requested time.
                return prev.Lerp(nextObs, timespan);
            }

            // With no earlier sample, the next one is used as is.
            return nextObs;
        });

        /// <summary>
        /// A fresh compound formatter is built on each read, over the current OutputItems.
        /// </summary>
        protected override CompoundObservationFormatter<AngularVelocityObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);

        /// <summary>
        /// Unlike the acceleration formatter, there is no HEADER branch. Only the six velocity
        /// types get their options replaced; other items keep theirs.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (var i in OutputItems)
            {
                if (i.Type == OutputItem.HEADING_VELOCITY_PITCH ||
                    i.Type == OutputItem.HEADING_VELOCITY_ROLL ||
                    i.Type == OutputItem.HEADING_VELOCITY_HEADING ||

                    i.Type == OutputItem.HEADING_VELOCITY_SIG_PITCH ||
                    i.Type == OutputItem.HEADING_VELOCITY_SIG_ROLL ||
                    i.Type == OutputItem.HEADING_VELOCITY_SIG_HEADING)
                {
                    i.FormatOptions = FormatOptions;
                }

            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // Falls back to unit code 0 when no project configuration or preferences are
            // available.
            var defUnit = 0;

            var config = IoC.Get<IProjectConfiguration>();
            if (config != null && config.Preferences != null)
            {
                // The preferred unit enum is stored as its integer code.
                defUnit = (int) config.Preferences.AngularVelocityUoM;
            }

            // Headers get Name and a slash in front when headerIsFullPath is set. For example, a
            // Name of "Gyro" gives "Gyro/Velocity Pitch"; otherwise the header is "Velocity
            // Pitch".
            OutputItems.Add(new AngularVelocityFormattableItem()
            {
                HeaderName = headerIsFullPath ?
                    Name + "/Velocity Pitch" :
                    "Velocity Pitch",
                Output = true,
                Type = OutputItem.HEADING_VELOCITY_PITCH,
                Alignment = null,
                Format = AngularVelocity.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit
            });
            OutputItems.Add(new AngularVelocityFormattableItem()
            {
                Type = OutputItem.HEADING_VELOCITY_ROLL,
                HeaderName = headerIsFullPath ?
                    Name + "/Velocity Roll" :
                    "Velocity Roll",
                Output = true,
                Alignment = null,
                Format = AngularVelocity.DisplayValueFormat,
                FormatOptions = FormatOptions,

                Units = defUnit
            });
            OutputItems.Add(new AngularVelocityFormattableItem()
            {
                Type = OutputItem.HEADING_VELOCITY_HEADING,
                HeaderName = headerIsFullPath ?
                    Name + "/Velocity Heading" :
                    "Velocity Heading",
                Output = true,
                Alignment = null,
                Format = AngularVelocity.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit
            });

            // The three sigma columns start enabled and use the same unit, format and options as
            // the rates.
            OutputItems.Add(new AngularVelocityFormattableItem()
            {
                HeaderName = headerIsFullPath ?
                    Name + "/SigmaVelocity Pitch" :
                    "SigmaVelocity Pitch",
                Output = true,
                Type = OutputItem.HEADING_VELOCITY_SIG_PITCH,
                Alignment = null,
                Format = AngularVelocity.DisplayValueFormat,
                FormatOptions = FormatOptions,

                Units = defUnit
            });
            OutputItems.Add(new AngularVelocityFormattableItem()
            {
                Type = OutputItem.HEADING_VELOCITY_SIG_ROLL,
                HeaderName = headerIsFullPath ?
                    Name + "/SigmaVelocity Roll" :
                    "SigmaVelocity Roll",
                Output = true,
                Alignment = null,
                Format = AngularVelocity.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit
            });
            OutputItems.Add(new AngularVelocityFormattableItem()
            {
                Type = OutputItem.HEADING_VELOCITY_SIG_HEADING,
                HeaderName = headerIsFullPath ?
                    Name + "/SigmaVelocity Heading" :
                    "SigmaVelocity Heading",
                Output = true,
                Alignment = null,
                Format = AngularVelocity.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit
            });    
        }


        /// <summary>
        /// Static, so it can also be called without an instance. It returns a delegate that maps
        /// one observation to a list of strings.
        /// </summary>
        public static CompoundObservationFormatter<AngularVelocityObservation> CreateFormatter(
            IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<AngularVelocityObservation>(
                obs =>
                {
                    var output = new List<string>();
                        // The Output filter runs each time an observation is formatted, so
                        // toggling an item takes effect on the next row.
                        foreach (var item in configItems.Where(s => s.Output))
                        {
                            // The Type picks the observation field. An item whose type matches
                            // none of the six velocity types produces no entry.
                            if (item.Type == OutputItem.HEADING_VELOCITY_PITCH)
                            {
                                // An invalid value prints "--". A valid value is converted to the
                                // item's SelectedUnit, cast to the velocity unit enum, and
                                // formatted with item.Format.
                                if (obs.PitchVelocity.IsValid)
                                    output.Add(obs.PitchVelocity.ToUnitType((AngularVelocityUnit) item.SelectedUnit).ToString(item.Format));
                                else
                                    output.Add("--");
                            }
                            else if (item.Type == OutputItem.HEADING_VELOCITY_ROLL)
                            {
                                if (obs.RollVelocity.IsValid)
                                    output.Add(obs.RollVelocity.ToUnitType((AngularVelocityUnit) item.SelectedUnit).ToString(item.Format));
                                else
                                    output.Add("--");
                            }
                            else if (item.Type == OutputItem.HEADING_VELOCITY_HEADING)
                            {
                                if (obs.HeadingVelocity.IsValid)
                                    output.Add(obs.HeadingVelocity.ToUnitType((AngularVelocityUnit) item.SelectedUnit).ToString(item.Format));
                                else
                                    output.Add("--");
                            }
                            // The sigma checks are plain ifs, not part of the else-if chain above,
                            // but each still compares against one type only.
                            if (item.Type == OutputItem.HEADING_VELOCITY_SIG_PITCH)
                            {
                                // Sigma values are converted and formatted the same way as the
                                // rates.
                                if (obs.PitchVelocitySigma.IsValid)
                                    output.Add(obs.PitchVelocitySigma.ToUnitType((AngularVelocityUnit) item.SelectedUnit).ToString(item.Format));
                                else
                                    output.Add("--");
                            }
                            if (item.Type == OutputItem.HEADING_VELOCITY_SIG_ROLL)
                            {
                                if (obs.RollVelocitySigma.IsValid)
                                    output.Add(obs.RollVelocitySigma.ToUnitType((AngularVelocityUnit) item.SelectedUnit).ToString(item.Format));
                                else
                                    output.Add("--");
                            }
                            if (item.Type == OutputItem.HEADING_VELOCITY_SIG_HEADING)
                            {
                                if (obs.HeadingVelocitySigma.IsValid)
                                    output.Add(obs.HeadingVelocitySigma.ToUnitType((AngularVelocityUnit) item.SelectedUnit).ToString(item.Format));
                                else
                                    output.Add("--");
                            }
                        }

                        // Entries follow the order of configItems.
                        return output;
                    });
        }
    }
}
