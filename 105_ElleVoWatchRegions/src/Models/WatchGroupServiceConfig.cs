/*
 * Service-wide watch group settings: a single flag that DoPeriodic checks before each evaluation
 * pass.
 */
using System;

namespace ElleVo.WatchRegions.Models
{
    internal class WatchGroupServiceConfig : IEquatable<WatchGroupServiceConfig>
    {
        public WatchGroupServiceConfig()
        {
            // Off by default, so DoPeriodic evaluates nothing until the flag is enabled.
            IsEnabled = false;
        }

        /// <summary>
        /// A null argument throws.
        /// </summary>
        public WatchGroupServiceConfig(WatchGroupServiceConfig other)
        {
            IsEnabled = other.IsEnabled;
        }

        public bool IsEnabled { get; set; }

        public bool Equals(WatchGroupServiceConfig other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // Equality depends only on the flag.
            return IsEnabled == other.IsEnabled;
        }
    }
}
