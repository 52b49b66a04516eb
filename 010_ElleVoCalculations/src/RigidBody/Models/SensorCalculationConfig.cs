/*
 * Holds an ordered sensor list and provides the copying, equality and hashing that each per-kind
 * subclass inherits.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// The prioritised sensor list of one rigid-body calculation (position, heading, ...). The list
    /// order is the priority order; copies hold new sensor objects.
    /// </summary>
    public abstract class SensorCalculationConfig<T> : IEquatable<SensorCalculationConfig<T>> where T : SensorConfig
    {
        public List<T> Sensors { get; set; } = new List<T>();

        protected SensorCalculationConfig()
        {
        }

        /// <summary>
        /// The copy delegate runs once per sensor, in list order; other.Sensors must not be null.
        /// </summary>
        protected SensorCalculationConfig(SensorCalculationConfig<T> other, Func<T, T> copy)
        {
            Sensors = other.Sensors.Select(copy).ToList();
        }

        public bool Equals(SensorCalculationConfig<T> other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // SequenceEqual uses EqualityComparer<T>.Default, so sensors are compared through T's
            // IEquatable<T> when it has one; both count and order must match.
            return Sensors.SequenceEqual(other.Sensors);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((SensorCalculationConfig<T>)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // This is an order-dependent fold starting at 0. An empty list hashes to 0, and
                // sensors with hashes a then b give (a * 397) ^ b.
                return Sensors.Aggregate(0, (hash, sensor) => (hash * 397) ^ sensor.GetHashCode());
            }
        }
    }
}
