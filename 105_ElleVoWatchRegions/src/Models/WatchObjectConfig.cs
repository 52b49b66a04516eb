/*
 * Settings for one watched object, with the source kinds its geometry can come from, a copy
 * constructor and field-by-field equality. CreateNext builds a config that continues from the last
 * one in a list.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.ResourceLibrary.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.Models
{
    internal enum GeometrySource
    {
        Static,
        Body,
        Guidance,
        Line,
        Observation,
    }

    internal class WatchObjectConfig : IEquatable<WatchObjectConfig>
    {
        /// <summary>
        /// Matches the radius the default constructor sets.
        /// </summary>
        public static Length DefaultRadius => Length.FromMetres(10);

        /// <summary>
        /// With an empty sequence it returns plain defaults. Otherwise it copies Radius, MaxAge and
        /// GeometrySource from the last entry and derives Name from that entry's name with
        /// IncrementAlphanumeric. DataSourceId stays Guid.Empty and IsEnabled stays true.
        /// </summary>
        public static WatchObjectConfig CreateNext(IEnumerable<WatchObjectConfig> existing)
        {
            var config = new WatchObjectConfig();

            var last = existing.LastOrDefault();
            if (last == null)
            {
                return config;
            }

            config.Radius = last.Radius;
            config.MaxAge = last.MaxAge;
            config.GeometrySource = last.GeometrySource;
            config.Name = last.Name.IncrementAlphanumeric();
            return config;
        }

        public WatchObjectConfig()
        {
            Name = string.Empty;
            DataSourceId = Guid.Empty;
            Radius = Length.FromMetres(10);
            MaxAge = TimeSpan.FromMinutes(10);
            IsEnabled = true;
            GeometrySource = GeometrySource.Observation;
        }

        /// <summary>
        /// A null argument throws.
        /// </summary>
        public WatchObjectConfig(WatchObjectConfig other)
        {
            Name = other.Name;
            DataSourceId = other.DataSourceId;
            Radius = other.Radius;
            MaxAge = other.MaxAge;
            IsEnabled = other.IsEnabled;
            GeometrySource = other.GeometrySource;
        }

        public string Name { get; set; }
        public Guid DataSourceId { get; set; }
        public Length Radius { get; set; }
        public TimeSpan MaxAge { get; set; }
        public bool IsEnabled { get; set; }

        public GeometrySource GeometrySource { get; set; }

        public bool Equals(WatchObjectConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Compares all six settings. Name must not be null, since Equals is called on it.
            return Name.Equals(other.Name) &&
                DataSourceId.Equals(other.DataSourceId) &&
                Radius.Equals(other.Radius) &&
                MaxAge.Equals(other.MaxAge) &&
                GeometrySource == other.GeometrySource &&
                IsEnabled.Equals(other.IsEnabled);
        }
    }
}
