/*
 * Holds a watch group's group-level fields (name, prediction, snooze, regions and graphics)
 * without its object list. One constructor copies them from a WatchGroupConfig, and
 * GetWatchGroupConfig builds a new WatchGroupConfig from them plus a given object list. The
 * parameterless constructor leaves Regions and both graphics null. CustomRadius pairs an item id
 * with a Length radius.
 */
using ElleVo.Common.Units;
using ElleVo.Maps;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace ElleVo.WatchRegions.Models
{
    class ExclusionWatchGroupConfig
    {       
        private WatchGroupConfig config;

        public ExclusionWatchGroupConfig()
        {
        }

        public ExclusionWatchGroupConfig(WatchGroupConfig config)
        {
            this.config = config;

            this.Id = config.Id;
            this.Name = config.Name;
            this.IsEnabled = config.IsEnabled;
            this.AlarmOutside = config.AlarmOutside;
            this.Description = config.Description;
            this.UsePrediction = config.UsePrediction;
            this.PredictionDuration = config.PredictionDuration;
            this.RowVersion = config.RowVersion;
            // A new list, so adding or removing regions here leaves the source's list alone; the
            // RegionConfig items themselves are shared.
            this.Regions = new List<RegionConfig>(config.Regions);
            this.RegionGraphics = new PolygonEntityConfig(config.RegionGraphics);
            this.TriggeredRegionGraphics = new PolygonEntityConfig(config.TriggeredRegionGraphics);

            this.SnoozeEnabled = config.SnoozeEnabled;
            this.SnoozeTime = config.SnoozeTime;
        }

        /// <summary>
        /// Regions and both graphics are handed over by reference, so the result shares them with
        /// this object. Only the objects are copied into a new list, and a null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public WatchGroupConfig GetWatchGroupConfig(IEnumerable<WatchObjectConfig> objects)
        {
            var newConfig = new WatchGroupConfig(Id)
            {
                Name = this.Name,
                Description = this.Description,
                UsePrediction = this.UsePrediction,
                PredictionDuration = this.PredictionDuration,
                RowVersion = this.RowVersion,
                IsEnabled = this.IsEnabled,
                AlarmOutside = this.AlarmOutside,
                Regions = this.Regions,
                RegionGraphics = this.RegionGraphics,
                TriggeredRegionGraphics = this.TriggeredRegionGraphics,
                SnoozeEnabled = this.SnoozeEnabled,
                SnoozeTime = this.SnoozeTime,
                Objects = new List<WatchObjectConfig>(objects)
            };

            return newConfig;
        }



        public Guid Id { get; set; }
        public string Name { get; set; }

        public string Description { get; set; }

        public bool SnoozeEnabled { get; set; }

        public TimeSpan SnoozeTime { get; set; }

        public bool UsePrediction { get; set; }

        public TimeSpan PredictionDuration { get; set; }
                
        public string RowVersion { get; set; }

        /// <summary>
        /// Kept out of JSON. It reads true when RowVersion is null or empty, and setting it to any
        /// value, even false, clears RowVersion. For example, RowVersion "abc" reads false; after
        /// assigning false, RowVersion is "" and the property reads true.
        /// </summary>
        [JsonIgnore]
        public bool IsUpdated
        {
            get => string.IsNullOrEmpty(this.RowVersion);
            set => this.RowVersion = string.Empty;
        }

        public bool IsEnabled { get; set; }

        public bool AlarmOutside { get; set; }

        public List<RegionConfig> Regions { get; set; }

        public PolygonEntityConfig RegionGraphics { get; set; }
        public PolygonEntityConfig TriggeredRegionGraphics { get; set; }
    }

    /// <summary>
    /// Plain holder with no logic: an item id and its radius.
    /// </summary>
    class CustomRadius
    {
        public CustomRadius()
        {
            
        }
        public Guid ItemId { get; set; }
        public Length Radius { get; set; }
    }
}
