/*
 * Extends the shared sensor settings with two lengths, FixedCMinusO and VariableCMinusO. Copying,
 * equality and hashing each run the base-class version first and then add the two lengths, so two
 * instances match only when the base parts and both lengths match.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.RigidBody.Models
{
    public class TideSensorConfig : SensorConfig, IEquatable<TideSensorConfig>
    {
        public Length FixedCMinusO { get; set; } = Length.Empty;

        public Length VariableCMinusO { get; set; } = Length.Empty;

        public TideSensorConfig()
        {
        }

        public TideSensorConfig(TideSensorConfig other)
            : base(other)
        {
            FixedCMinusO = other.FixedCMinusO;
            VariableCMinusO = other.VariableCMinusO;
        }

        public bool Equals(TideSensorConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return base.Equals(other) && FixedCMinusO.Equals(other.FixedCMinusO) && VariableCMinusO.Equals(other.VariableCMinusO);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact-type check stops a subclass instance from comparing equal to a plain
            // TideSensorConfig, which keeps equality symmetric.
            if (obj.GetType() != GetType()) return false;
            return Equals((TideSensorConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                // Multiplying by 397 before each xor makes a field's position affect the result.
                hashCode = (hashCode * 397) ^ FixedCMinusO.GetHashCode();
                hashCode = (hashCode * 397) ^ VariableCMinusO.GetHashCode();
                return hashCode;
            }
        }
    }
}
