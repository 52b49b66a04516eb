using System;

namespace ElleVo.WatchRegions.Models
{
    /// <summary>
    /// Contains basic configuration for the exclusion zone service.
    /// </summary>
    class ExclusionZoneServiceConfig : IEquatable<ExclusionZoneServiceConfig>
    {
        public ExclusionZoneServiceConfig()
        {
            // New configs start enabled.
            IsEnabled = true;
        }
        public ExclusionZoneServiceConfig(ExclusionZoneServiceConfig other)
        {
            IsEnabled = other.IsEnabled;
        }

        /// <summary>
        /// Indicates whether the exclusion zone service is enabled/disabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        #region IEquatable<ExclusionZoneServiceConfig> Members

        /// <summary>
        /// Only IsEnabled takes part in equality.
        /// </summary>
        public bool Equals(ExclusionZoneServiceConfig other)
        {
            if (other == null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            return IsEnabled == other.IsEnabled;
        }
        #endregion
    }
}
