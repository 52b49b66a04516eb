/*
 * Holds two lists of Guids to exclude, one for guidance bodies and one for guidance calculations,
 * with in-place copying and element-by-element comparison.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.WatchRegions.Models
{
    class ExcludedItems : IEquatable<ExcludedItems>
    {
        public ExcludedItems()
        {
            ExcludedGuidanceBodies = new List<Guid>();
            ExcludedGuidanceCalculations = new List<Guid>();
        }

        public void UpdateConfig(ExcludedItems other)
        {
            // Clearing and then refilling keeps the existing list instances, so code holding a
            // reference to them sees the new contents.
            ExcludedGuidanceBodies.Clear();
            ExcludedGuidanceBodies.AddRange(other.ExcludedGuidanceBodies);
            ExcludedGuidanceCalculations.Clear();
            ExcludedGuidanceCalculations.AddRange(other.ExcludedGuidanceCalculations);
        }
        public List<Guid> ExcludedGuidanceBodies { get; set; }

        public List<Guid> ExcludedGuidanceCalculations { get; set; }

        public bool Equals(ExcludedItems other)
        {
            if (other == null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }
            
            // The comparison is order-sensitive: lists [a, b] and [b, a] are not equal.
            return ExcludedGuidanceCalculations.SequenceEqual(other.ExcludedGuidanceCalculations)
                   && ExcludedGuidanceBodies.SequenceEqual(other.ExcludedGuidanceBodies);
        }
    }
}
