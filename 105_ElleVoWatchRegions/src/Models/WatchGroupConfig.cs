/*
 * Holds the settings of one watch group: identity, enabled and outside-alarm flags, its object and
 * region configs, polygon styling for normal and triggered regions, and prediction and snooze
 * options. New instances get fixed defaults, the copy constructor duplicates another config with
 * fresh item configs and graphics objects, and Equals compares settings rather than identity.
 */
using ElleVo.AppCore.Alerts.Models;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.Framework;
using ElleVo.Guidance.Models;
using ElleVo.Maps;
using ElleVo.NavViewCore.Guidance;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace ElleVo.WatchRegions.Models
{
    internal class WatchGroupConfig : IEquatable<WatchGroupConfig>
    {
        /// <summary>
        /// Generates a new Guid and then takes the same defaults as the Guid constructor.
        /// </summary>
        private WatchGroupConfig() : this(Guid.NewGuid())
        {
        }

        public WatchGroupConfig(Guid id)
        {
            Id = id;
            Name = "Watch Group";
            Description = string.Empty;
            IsEnabled = true;
            AlarmOutside = false;
            Objects = new List<WatchObjectConfig>();
            Regions = new List<RegionConfig>();

            RegionGraphics = new PolygonEntityConfig();
            TriggeredRegionGraphics = new PolygonEntityConfig();
            // Triggered regions default to red: a fill with alpha 25 of 255, about 10 percent
            // opacity, and a fully opaque stroke.
            TriggeredRegionGraphics.Fill = System.Windows.Media.Color.FromArgb(25, 255, 0, 0);
            TriggeredRegionGraphics.Stroke = System.Windows.Media.Color.FromArgb(255, 255, 0, 0);

            UsePrediction = false;
            // Prediction is off by default but already has a 30 s horizon, so enabling
            // UsePrediction alone is enough for WatchGroup.ApplyConfig to create prediction
            // objects; snooze likewise defaults to 10 minutes while disabled.
            PredictionDuration = TimeSpan.FromSeconds(30);
            SnoozeTime = TimeSpan.FromMinutes(10);
            SnoozeEnabled = false;
        }

        public WatchGroupConfig(WatchGroupConfig other)
        {
            Id = other.Id;
            Name = other.Name;
            Description = other.Description;
            RowVersion = other.RowVersion;
            IsEnabled = other.IsEnabled;
            AlarmOutside = other.AlarmOutside;
            // Objects and Regions become new lists of new item configs, and both graphics configs
            // are rebuilt, so adding or removing items in the copy does not affect other.
            Objects = new List<WatchObjectConfig>(other.Objects.Select(i => new WatchObjectConfig(i)));
            Regions = new List<RegionConfig>(other.Regions.Select(i => new RegionConfig(i)));
            RegionGraphics = new PolygonEntityConfig(other.RegionGraphics);
            TriggeredRegionGraphics = new PolygonEntityConfig(other.TriggeredRegionGraphics);
            UsePrediction = other.UsePrediction;
            PredictionDuration = other.PredictionDuration;
            SnoozeEnabled = other.SnoozeEnabled;
            SnoozeTime = other.SnoozeTime;
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool UsePrediction { get; set; }
        public TimeSpan PredictionDuration { get; set; }
        public bool SnoozeEnabled { get; set; }
        public TimeSpan SnoozeTime { get; set; }

        public string RowVersion { get; set; }

        /// <summary>
        /// Derived from RowVersion and not written to JSON. The getter is true when RowVersion is
        /// null or empty, and any assignment, true or false, empties RowVersion, so reading it
        /// afterwards gives true.
        /// </summary>
        [JsonIgnore]
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(RowVersion);
            set => RowVersion = string.Empty;
        }

        public bool IsEnabled { get; set; }
        public bool AlarmOutside { get; set; }
        public List<WatchObjectConfig> Objects { get; set; }
        public List<RegionConfig> Regions { get; set; }
        public PolygonEntityConfig RegionGraphics { get; set; }
        public PolygonEntityConfig TriggeredRegionGraphics { get; set; }

        /// <summary>
        /// Id and RowVersion are not compared, so two configs with different ids but the same
        /// settings are equal. Objects and Regions use SequenceEqual, which depends on item order
        /// and on each item config's Equals.
        /// </summary>
        public bool Equals(WatchGroupConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Name and Description are compared with instance string Equals, which is ordinal and
            // case-sensitive, so they must be non-null on this instance.
            return Name.Equals(other.Name)
                && Description.Equals(other.Description)
                && IsEnabled.Equals(other.IsEnabled)
                && AlarmOutside.Equals(other.AlarmOutside)
                && UsePrediction.Equals(other.UsePrediction)
                && PredictionDuration.Equals(other.PredictionDuration)
                && Objects.SequenceEqual(other.Objects)
                && Regions.SequenceEqual(other.Regions)
                && TriggeredRegionGraphics.Equals(other.TriggeredRegionGraphics)
                && RegionGraphics.Equals(other.RegionGraphics)
                && SnoozeEnabled.Equals(other.SnoozeEnabled)
                && SnoozeTime.Equals(other.SnoozeTime);
        }
    }
}
