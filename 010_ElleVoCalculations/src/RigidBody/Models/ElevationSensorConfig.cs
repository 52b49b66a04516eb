/*
 * Adds the C-O correction and its sigma to the rigid-body sensor settings and includes both in
 * copying, equality and hashing.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.Calculations.RigidBody.Models
{
    /// <summary>
    /// An elevation sensor of a rigid body, with the C-O correction added to its readings and the
    /// correction's sigma.
    /// </summary>
    public class ElevationSensorConfig : SensorConfig, IEquatable<ElevationSensorConfig>
    {
        public Length CMinusO { get; set; } = Length.Empty;

        public Length SigmaCMinusO { get; set; } = Length.Empty;

        public ElevationSensorConfig()
        {
        }

        public ElevationSensorConfig(ElevationSensorConfig other)
            : base(other)
        {
            CMinusO = other.CMinusO;
            SigmaCMinusO = other.SigmaCMinusO;
        }

        public bool Equals(ElevationSensorConfig other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            return base.Equals(other) && CMinusO.Equals(other.CMinusO) && SigmaCMinusO.Equals(other.SigmaCMinusO);
        }

        /// <summary>
        /// Overrides the base comparison so that code holding this sensor as a SensorConfig also
        /// compares CMinusO and SigmaCMinusO; a sensor of any other type is never equal here.
        /// </summary>
        public override bool Equals(SensorConfig other) => other is ElevationSensorConfig elevation && Equals(elevation);

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type match is required, so an instance of a derived class with the same
            // values is not equal.
            if (obj.GetType() != GetType()) return false;
            return Equals((ElevationSensorConfig)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Starts from the base hash and folds in both correction values with the same
                // multiply-by-397 and XOR step, wrapping on overflow.
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ CMinusO.GetHashCode();
                hashCode = (hashCode * 397) ^ SigmaCMinusO.GetHashCode();
                return hashCode;
            }
        }
    }
}
