/*
 * Formats horizontal velocity observations into text columns: velocity X, velocity Y, speed over
 * ground and course over ground. SetupNewItems creates the default columns using the project's
 * preferred speed unit, and SetupExistingItems reassigns format options to items by type.
 * CreateFormatter, reached through the CompoundObservationFormatter property, turns one
 * observation into strings and derives SOG and COG from the two velocity components. The
 * Interpolator produces a value for a requested system time only inside the span of stored
 * observations and returns invalid speeds outside it.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Windows;
using System.Xml.Linq;

using Caliburn.Micro;

using ElleVo.Common;
using static ElleVo.Common.Extensions.XLinq;
using ElleVo.Common.Units;

using ElleVo.DataArchive.DataModels;

using ElleVo.NavViewCore.Observations;


namespace ElleVo.DataArchive.Query.Models
{
    class VelocityHorizontalFormatter : MultiFormatter<VelocityHorizontalObservation, VelocityHorizontalObs>
    {
        /// <summary>
        /// Default constructor for database formatters
        /// </summary>
        public VelocityHorizontalFormatter(QueryDataSourceProvider<VelocityHorizontalObservation> provider, bool headerIsFullpath = false) : base(provider, headerIsFullpath) { }

        /// <summary>
        /// Default constructor from an xml element
        /// </summary>
        public VelocityHorizontalFormatter(XElement element) : base(element) { }

        public override XElement ToXElement(XName name)
        {
            return base.ToXElement(name);
        }

        public override string DisplayName
        {
            get { return LocalizedResources.Strings.VelocityHorizontalFormatter; }
        }

        protected override ObservationInterpolation<VelocityHorizontalObservation> Interpolator
        {
            get
            {
                return new ObservationInterpolation<VelocityHorizontalObservation>((systemTime, observations) =>
                {
                    // An empty series, or a time outside the first-to-last span, yields an
                    // observation with both speeds invalid in the world frame rather than the
                    // nearest value. CreateFormatter prints such values as "--".
                    if (!observations.Any() || observations.First().SystemTime > systemTime || systemTime > observations.Last().SystemTime)
                    {
                        return new VelocityHorizontalObservation(systemTime, ReferenceFrame.World, Speed.Invalid, Speed.Invalid);
                    }
                    // An exact time match at the index from GetNext is returned as is. Otherwise
                    // the left neighbour is blended toward the right one with Lerp at the
                    // requested time, and without a left neighbour the right one is used.
                    var next = GetNext(systemTime, observations);
                    var right = observations.ElementAt(next);
                    if (right.SystemTime == systemTime)
                    {
                        return right;
                    }
                    var left = GetPrevious(next, observations);
                    if (left != null)
                    {
                        return left.Lerp(right, systemTime);
                    }
                    return right;
                });
            }
        }

        protected override CompoundObservationFormatter<VelocityHorizontalObservation> CompoundObservationFormatter
        {
            get
            {
                return CreateFormatter(OutputItems);
            }
        }

        protected override void SetupExistingItems()
        {
            foreach (var item in OutputItems)
            {
                // Speed columns get the linear format options and the COG column gets the heading
                // options; items of any other type keep theirs.
                if (item.Type == OutputItem.SOG || item.Type == OutputItem.VelocityX || item.Type == OutputItem.VelocityY)
                {
                    item.FormatOptions = Formatter.LinarFormatOptions;
                }
                else if (item.Type == OutputItem.HGDG)
                {
                    item.FormatOptions = HeadingFormatter.FormatOptions;
                }
            }
        }

        protected override void SetupNewItems(bool headerIsFullPath = false)
        {
            // The speed unit code falls back to 0 when the IoC container yields no project
            // configuration or no preferences.
            var uom = 0;
            var config = IoC.Get<ElleVo.Configuration.IProjectConfiguration>();
            if (config != null && config.Preferences != null)
            {
                uom = (int)config.Preferences.SpeedUoM;
            }
            // Each speed column stores the preferred unit code in Units, while the COG column is a
            // plain FormattableItem with angle formatting. Headers gain a Name and slash prefix
            // when headerIsFullPath is set.
            OutputItems.Add(new SpeedFormattableItem { HeaderName = headerIsFullPath ? Name + "/Velocity X" : "Velocity X", Output = true, Type = OutputItem.VelocityX, Alignment = null, Format = SpeedPreferences.DisplaySpeedValueFormat, FormatOptions = Formatter.LinarFormatOptions, Units = uom });
            OutputItems.Add(new SpeedFormattableItem { HeaderName = headerIsFullPath ? Name + "/Velocity Y" : "Velocity Y", Output = true, Type = OutputItem.VelocityY, Alignment = null, Format = SpeedPreferences.DisplaySpeedValueFormat, FormatOptions = Formatter.LinarFormatOptions, Units = uom });
            OutputItems.Add(new SpeedFormattableItem { HeaderName = headerIsFullPath ? Name + "/SOG" : "SOG", Output = true, Type = OutputItem.SOG, Alignment = null, Format = SpeedPreferences.DisplaySpeedValueFormat, FormatOptions = Formatter.LinarFormatOptions, Units = uom });
            OutputItems.Add(new FormattableItem { HeaderName = headerIsFullPath ? Name + "/COG" : "COG", Output = true, Type = OutputItem.HGDG, Alignment = null, Format = Angle.DefaultDisplayValueFormat, FormatOptions = HeadingFormatter.FormatOptions });
        }

        public static CompoundObservationFormatter<VelocityHorizontalObservation> CreateFormatter(IEnumerable<FormattableItem> configItems)
        {
            return new CompoundObservationFormatter<VelocityHorizontalObservation>(obs =>
            {
                var items = new List<string>();
                // Each output item of a known type appends exactly one string, and invalid values
                // still fill their column with "--", so positions stay aligned with headers.
                foreach (var i in configItems.Where(s => s.Output))
                {
                    if (i.Type == OutputItem.VelocityX)
                    {
                        if (obs.VelocityX.IsValid)
                        {
                            // The velocity is converted to the item's SelectedUnit before it is
                            // formatted.
                            items.Add(obs.VelocityX.ToUnitType((SpeedUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add("--");
                        }
                    }
                    else if (i.Type == OutputItem.VelocityY)
                    {
                        if (obs.VelocityY.IsValid)
                        {
                            items.Add(obs.VelocityY.ToUnitType((SpeedUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add("--");
                        }
                    }
                    else if (i.Type == OutputItem.SOG)
                    {
                        // SOG needs both components valid. It is the square root of the summed
                        // squares in metres per second, so 3 and 4 m/s give 5 m/s, which is then
                        // converted to the selected unit.
                        if (obs.VelocityX.IsValid && obs.VelocityY.IsValid)
                        {
                            var hyp = obs.VelocityX * obs.VelocityX + obs.VelocityY * obs.VelocityY;
                            var sog = Speed.FromMetersPerSecond(Math.Sqrt(hyp.MetresPerSecond));
                            items.Add(sog.ToUnitType((SpeedUnit)i.SelectedUnit.Value).ToString(i.Format));
                        }
                        else
                        {
                            items.Add("--");
                        }
                    }
                    else if (i.Type == OutputItem.HGDG)
                    {
                        if (obs.VelocityX.IsValid && obs.VelocityY.IsValid)
                        {
                            // COG is measured from the +Y axis. AngleBetween gives the signed
                            // angle from (0, 1) to the velocity, positive when turning toward -X,
                            // and negating it makes it clockwise before NormalizePositive. A pure
                            // +X velocity gives -90 from AngleBetween and so 90 degrees; a pure -Y
                            // velocity gives 180.
                            var n = new Vector(0, 1);
                            var cog = Angle.FromDegrees(-Vector.AngleBetween(n, new Vector(obs.VelocityX.MetresPerSecond, obs.VelocityY.MetresPerSecond))).NormalizePositive();
                            // The course is written with the item's Format and no unit conversion.
                            items.Add(cog.ToString(i.Format));
                        }
                        else
                        {
                            items.Add("--");
                        }
                    }
                }
                return items;
            });
        }
    }
}
