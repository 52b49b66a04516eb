/*
 * Groups tide sensor settings into an ordered list with value semantics. Copying rebuilds the list
 * from per-sensor copies. Equality and hashing walk the list in order, so the same sensors in a
 * different order compare unequal.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class TideCalculationConfig : IEquatable<TideCalculationConfig>
    {
        public List<TideSensorConfig> TideSensors { get; set; } = new List<TideSensorConfig>();

        public TideCalculationConfig()
        {
        }

        public TideCalculationConfig(TideCalculationConfig other)
        {
            // Each item is a new sensor object, so later edits to the items of either list stay
            // separate.
            TideSensors = new List<TideSensorConfig>(other.TideSensors.Select(i => new TideSensorConfig(i)));
        }

        public bool Equals(TideCalculationConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return TideSensors.SequenceEqual(other.TideSensors);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TideCalculationConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                if (TideSensors == null) return 0;
                int hash = 17;
                // For sensors hashing to a and b the result is (17*31 + a)*31 + b, wrapping on
                // overflow; a null entry adds 0.
                foreach (var sensor in TideSensors) hash = hash * 31 + (sensor?.GetHashCode() ?? 0);
                return hash;
            }
        }
    }
}
