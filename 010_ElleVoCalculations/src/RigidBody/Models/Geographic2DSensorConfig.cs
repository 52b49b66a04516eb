/*
 * Adds the PropagateErrors switch to the rigid-body sensor settings and includes it in copying,
 * comparing and hashing.
 */
using System;

namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// A position sensor of a rigid body; PropagateErrors carries the sensor's sigmas through the
    /// lever arm reduction.
    /// </summary>
    public class Geographic2DSensorConfig : SensorConfig, IEquatable<Geographic2DSensorConfig>
    {
        public bool PropagateErrors { get; set; } = true;

        public Geographic2DSensorConfig()
        {
        }

        public Geographic2DSensorConfig(Geographic2DSensorConfig other)
            : base(other)
        {
            PropagateErrors = other.PropagateErrors;
        }

        public bool Equals(Geographic2DSensorConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return base.Equals(other) && PropagateErrors == other.PropagateErrors;
        }

        /// <summary>
        /// Overrides the base comparison so that code holding this sensor as a SensorConfig also
        /// compares PropagateErrors; a sensor of any other type is never equal here.
        /// </summary>
        public override bool Equals(SensorConfig other) => other is Geographic2DSensorConfig geographic2D && Equals(geographic2D);

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so a derived instance with the same values is not
            // equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((Geographic2DSensorConfig)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // bool.GetHashCode gives 1 for true and 0 for false, so toggling PropagateErrors
                // flips only the lowest bit of the base hash times 397.
                return (base.GetHashCode() * 397) ^ PropagateErrors.GetHashCode();
            }
        }
    }
}
