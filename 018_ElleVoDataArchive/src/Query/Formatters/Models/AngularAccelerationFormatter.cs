/*
 * Turns stored angular-acceleration observations into text columns. The interpolator picks or
 * blends an observation for a requested time. CreateFormatter then renders each enabled output
 * item as one string, in the order of OutputItems. SetupNewItems seeds pitch, roll and heading
 * columns with the project's preferred unit. SetupExistingItems only refreshes the format choices
 * on items already in OutputItems. Both the interpolator and the compound formatter are rebuilt on
 * every property read, so each read sees the current OutputItems.
 */
using ElleVo.Configuration;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.LocalizedResources;
using ElleVo.DataArchive.Query.Models;
using ElleVo.Common;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Caliburn.Micro;


namespace ElleVo.DataArchive.Query.Formatters.Models
{
    internal class AngularAccelerationFormatter : MultiFormatter<AngularAccelerationObservation, AngularAccelerationObs>
    {
        public AngularAccelerationFormatter(QueryDataSourceProvider<AngularAccelerationObservation> provider, bool headerIsFullPath = false) : base(provider, headerIsFullPath)
        {
           
        }

        public AngularAccelerationFormatter(XElement element):base(element)
        {
            

        }
        public override string DisplayName => Strings.AngularAccelerationFormatter;

        /// <summary>
        /// Format choices assigned to every acceleration and sigma item, both in SetupExistingItems
        /// and SetupNewItems. The list mixes patterns that use a comma as the group separator with
        /// patterns that use a period.
        /// </summary>
        public static string[] FormatOptions = new[] { "0", "0.0", "0.00", "0.000", "u", "0 u", "0.0 u", "0.00 u", "0.000 u", "#,##0 u", "#,##0.0 u", "#,##0.00 u", "#,##0.000 u", "#.##0 u", "#.##0,0 u", "#.##0,00 u", "#.##0,000 u", "#,##0", "#,##0.0", "#,##0.00", "#,##0.000", "#.##0", "#.##0,0", "#.##0,00", "#.##0,000" };

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        /// <summary>
        /// A new interpolation object is built each time this property is read. A request outside
        /// the span of the observations gets an observation with all three values Invalid, and no
        /// value is extrapolated.
        /// </summary>
        protected override ObservationInterpolation<AngularAccelerationObservation> Interpolator => new ObservationInterpolation<AngularAccelerationObservation>((timespan, observations) =>
        {
            // First and Last are taken as the earliest and latest times, so the check only holds
            // for input sorted by time. Any runs first, so First is never called on an empty
            // sequence. Both bounds are inclusive. Example: with samples at 10 s and 20 s, a
            // request at 25 s returns an invalid observation, while a request at exactly 20 s goes
            // on.
            if (!observations.Any() || observations.First().SystemTime > timespan || timespan > observations.Last().SystemTime)
            {
                // The returned observation carries the requested time, not a sample time, and the
                // Platform frame.
                return new AngularAccelerationObservation(timespan, ReferenceFrame.Platform, AngularAcceleration.Invalid, AngularAcceleration.Invalid, AngularAcceleration.Invalid);
            }

            var next = GetNext(timespan, observations);
            // GetNext gives an index, and ElementAt walks the sequence to it unless the sequence
            // is an indexed list.
            var nextObs = observations.ElementAt(next);
            // An exact time hit is returned unchanged, with no blending.
            if (nextObs.SystemTime == timespan)
                return nextObs;
            // GetPrevious works from the index of nextObs and can return null.
            var prev = GetPrevious(next, observations);

            if (prev != null)
            {
                // Lerp blends the previous and next samples at the requested time.
                return prev.Lerp(nextObs, timespan);
            }

            // With no previous sample, the next one is returned as is.
            return nextObs;
        });

        /// <summary>
        /// Built anew on each read, over the current OutputItems.
        /// </summary>
        protected override CompoundObservationFormatter<AngularAccelerationObservation> CompoundObservationFormatter => CreateFormatter(OutputItems);

        /// <summary>
        /// Items of the six acceleration types get this class's options. HEADER items get the
        /// heading formatter's list. Items of any other type keep whatever options they had.
        /// </summary>
        protected override void SetupExistingItems()
        {
            foreach (var i in OutputItems)
            {
                if (i.Type == OutputItem.HEADING_ACCELERATION_PITCH ||
                    i.Type == OutputItem.HEADING_ACCELERATION_ROLL ||
                    i.Type == OutputItem.HEADING_ACCELERATION_HEADING ||

                    i.Type == OutputItem.HEADING_ACCELERATION_SIG_PITCH ||
                    i.Type == OutputItem.HEADING_ACCELERATION_SIG_ROLL ||
                    i.Type == OutputItem.HEADING_ACCELERATION_SIG_HEADING)
                {
                    i.FormatOptions = FormatOptions;
                }
                else if (i.Type == OutputItem.HEADER)
                {
                    i.FormatOptions = HeadingFormatter.FormatOptions;
                }
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // The unit code stays 0 when no configuration or preferences are available.
            var defUnit = 0;
            
            var config = IoC.Get<IProjectConfiguration>();
            if (config != null && config.Preferences != null)
            {
                // The preferred unit enum is stored as its integer code in Units.
                defUnit = (int) config.Preferences.AngularAccelerationUoM;
            }

            // With headerIsFullPath set, Name is put in front of the header. For example, a Name
            // of "Imu1" gives "Imu1/Acceleration Pitch"; otherwise the header is just
            // "Acceleration Pitch". Only three items are seeded here. The sigma types are
            // formatted by CreateFormatter only when items of those types are already present.
            OutputItems.Add(new AngularAccelerationFormattableItem()
            {
                HeaderName = 
                    headerIsFullPath ? 
                        Name + "/Acceleration Pitch" : 
                        "Acceleration Pitch",
                Output = true,
                Type = OutputItem.HEADING_ACCELERATION_PITCH,
                Alignment = null,
                Format = AngularAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit

            });
            OutputItems.Add(new AngularAccelerationFormattableItem()
            {
                Type = OutputItem.HEADING_ACCELERATION_ROLL,
                HeaderName = 
                    headerIsFullPath ? 
                        Name + "/Acceleration Roll" : 
                        "Acceleration Roll",
                Output = true,
                Alignment = null,
                Format = AngularAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit
            });
            OutputItems.Add(new AngularAccelerationFormattableItem()
            {
                Type = OutputItem.HEADING_ACCELERATION_HEADING,
                HeaderName = 
                    headerIsFullPath ? 
                        Name + "/Acceleration Heading" : 
                        "Acceleration Heading",
                Output = true,
                Alignment = null,
                Format = AngularAcceleration.DisplayValueFormat,
                FormatOptions = FormatOptions,
                Units = defUnit
            });
        }


        /// <summary>
        /// Static so it can be called without an instance. The returned delegate filters
        /// configItems again on every observation it formats.
        /// </summary>
        public static CompoundObservationFormatter<AngularAccelerationObservation> CreateFormatter(
            IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<AngularAccelerationObservation>(obs =>
            {
                var output = new List<string>();
                // Output is read at format time, so turning an item off after the formatter is
                // built drops its column from later rows.
                foreach (var item in configItems.Where(s => s.Output))
                {
                    // Each item is matched to one observation field by its Type. An item of any
                    // other type, such as HEADER, adds no string, so the list can be shorter than
                    // the number of enabled items.
                    if (item.Type == OutputItem.HEADING_ACCELERATION_PITCH)
                    {
                        // An invalid value prints "--". A valid value is converted to the item's
                        // SelectedUnit, cast to the acceleration unit enum, and then formatted
                        // with item.Format.
                        if (obs.PitchAcceleration.IsValid)
                            output.Add(obs.PitchAcceleration.ToUnitType((AngularAccelerationUnit) item.SelectedUnit).ToString(item.Format));
                        else
                            output.Add("--");
                    }
                    else if (item.Type == OutputItem.HEADING_ACCELERATION_ROLL)
                    {
                        if (obs.RollAcceleration.IsValid)
                            output.Add(obs.RollAcceleration.ToUnitType((AngularAccelerationUnit) item.SelectedUnit).ToString(item.Format));
                        else
                            output.Add("--");
                    }
                    else if (item.Type == OutputItem.HEADING_ACCELERATION_HEADING)
                    {
                        if (obs.HeadingAcceleration.IsValid)
                            output.Add(obs.HeadingAcceleration.ToUnitType((AngularAccelerationUnit) item.SelectedUnit).ToString(item.Format));
                        else
                            output.Add("--");
                    }
                    // Sigma values use the same unit conversion and format string as their item.
                    if (item.Type == OutputItem.HEADING_ACCELERATION_SIG_PITCH)
                    {
                        if (obs.PitchAccelerationSigma.IsValid)
                            output.Add(obs.PitchAccelerationSigma.ToUnitType((AngularAccelerationUnit) item.SelectedUnit).ToString(item.Format));
                        else
                            output.Add("--");
                    }
                    if (item.Type == OutputItem.HEADING_ACCELERATION_SIG_ROLL)
                    {
                        if (obs.RollAccelerationSigma.IsValid)
                            output.Add(obs.RollAccelerationSigma.ToUnitType((AngularAccelerationUnit) item.SelectedUnit).ToString(item.Format));
                        else
                            output.Add("--");
                    }
                    if (item.Type == OutputItem.HEADING_ACCELERATION_SIG_HEADING)
                    {
                        if (obs.HeadingAccelerationSigma.IsValid)
                            output.Add(obs.HeadingAccelerationSigma.ToUnitType((AngularAccelerationUnit) item.SelectedUnit).ToString(item.Format));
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
