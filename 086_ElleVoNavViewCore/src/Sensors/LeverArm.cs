/*
 * Holds a sensor's X, Y and Z offset from the body origin, plus a sigma for each axis, and exposes
 * them as engineering triples, a display string, a MathNet vector and a float Vector3. The offset
 * setters clear a lazily built MathNet vector so that the next read rebuilds it from current
 * values. The sigma setters pass each input through MathHelpers.Clamp, bounded by Length.Empty and
 * 1.5 m. ToXElement and FromXElement round-trip all six values under child elements named after
 * the properties, and equality and hashing cover the same six values.
 */
using System;
using Vector3 = System.Numerics.Vector3;
using System.Xml;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.NavViewCore.Sensors
{
    /// <summary>
    ///     Representation of the offest of the sensor from the Body origin within the vessel's Navigation coordinate system.
    /// </summary>
    public class LeverArm : IEquatable<LeverArm>
    {
        // Read: Engineering vs Station Lever Arms
        private Length _x;
        private Length _xSigma;
        private Length _y;
        private Length _z;
        /// <summary>
        /// Cache for SensorToBodyLeverArm; null means it has never been built or an offset has
        /// changed since, and each X, Y or Z setter sets it back to null.
        /// </summary>
        private Lazy<Vector<double>> _lazySensorToBodyLeverArm;
        private Length ySigma;
        private Length zSigma;

        /// <summary>
        /// Assigns through the properties, so the cache starts null and the sigmas go through the
        /// clamp.
        /// </summary>
        public LeverArm()
        {
            X = Length.Zero;
            Y = Length.Zero;
            Z = Length.Zero;
            XSigma = Length.Zero;
            YSigma = Length.Zero;
            ZSigma = Length.Zero;
        }

        /// <summary>
        /// Copies through the setters, so sigmas are clamped again and this instance builds its own
        /// vector cache instead of sharing the other's.
        /// </summary>
        public LeverArm(LeverArm other)
        {
            X = other.X;
            Y = other.Y;
            Z = other.Z;
            XSigma = other.XSigma;
            YSigma = other.YSigma;
            ZSigma = other.ZSigma;
        }

        /// <summary>
        /// Passed as the upper bound to MathHelpers.Clamp by each sigma setter.
        /// </summary>
        private static readonly Length MaximumSigma = Length.FromMetres(1.5);

        public Length X
        {
            get => _x;
            set
            {
                _x = value;
                // Clearing the cache here keeps SensorToBodyLeverArm from returning an offset
                // built before X changed.
                _lazySensorToBodyLeverArm = null;
            }
        }

        public Length Y
        {
            get => _y;
            set
            {
                _y = value;
                _lazySensorToBodyLeverArm = null;
            }
        }

        public Length Z
        {
            get => _z;
            set
            {
                _z = value;
                _lazySensorToBodyLeverArm = null;
            }
        }

        public Length XSigma
        {
            get => _xSigma;
            // Sigma setters leave the cache alone because BuildSensorToBodyLeverArm reads only X,
            // Y and Z.
            set => _xSigma = MathHelpers.Clamp(value, Length.Empty, MaximumSigma);
        }

        public Length YSigma
        {
            get => ySigma;
            set => ySigma = MathHelpers.Clamp(value, Length.Empty, MaximumSigma);
        }

        public Length ZSigma
        {
            get => zSigma;
            set => zSigma = MathHelpers.Clamp(value, Length.Empty, MaximumSigma);
        }

        public Engineering3D Offset => new Engineering3D(X, Y, Z);

        public Engineering3D OffsetSigma => new Engineering3D(XSigma, YSigma, ZSigma);

        public string DisplayString
        {
            get
            {
                // With no sigmas set, plain distances are shown; otherwise each axis shows its
                // value, then ± and its sigma.
                if (XSigma.IsEmpty && YSigma.IsEmpty && ZSigma.IsEmpty)
                    return $"X:{X.ToDistanceString()} Y:{Y.ToDistanceString()} Z:{Z.ToDistanceString()}";

                return
                    $"X:{X.ToDistanceValueString()}±{XSigma.ToDistanceString()} Y:{Y.ToDistanceValueString()}±{YSigma.ToDistanceString()} Z:{Z.ToDistanceValueString()}±{ZSigma.ToDistanceString()}";
            }
        }

        /// <summary>
        /// Only the offset decides this; sigmas are ignored.
        /// </summary>
        public bool IsZero => X.IsEmpty && Y.IsEmpty && Z.IsEmpty;

        public Vector<double> SensorToBodyLeverArm
        {
            get
            {
                // Recreates the Lazy after an offset setter has cleared it; Value then runs
                // BuildSensorToBodyLeverArm once and reuses the result until the next offset
                // change.
                if (_lazySensorToBodyLeverArm is null)
                    _lazySensorToBodyLeverArm = new Lazy<Vector<double>>(BuildSensorToBodyLeverArm);
                return _lazySensorToBodyLeverArm.Value;
            }
        }

        /// <summary>
        /// Built fresh on every read from metres narrowed to float, so it does not use the cache.
        /// </summary>
        public Vector3 SensorToBodyLeverArmVector3 => new Vector3((float)X.Metres, (float)Y.Metres, (float)Z.Metres);

        public System.Xml.Linq.XElement ToXElement(System.Xml.Linq.XName name)
        {
            return new System.Xml.Linq.XElement(name,
                X.ToXElement(nameof(X)),
                Y.ToXElement(nameof(Y)),
                Z.ToXElement(nameof(Z)),
                XSigma.ToXElement(nameof(XSigma)),
                YSigma.ToXElement(nameof(YSigma)),
                ZSigma.ToXElement(nameof(ZSigma))
            );
        }

        public void FromXElement(System.Xml.Linq.XElement element)
        {
            // A null element leaves every value unchanged.
            if (element is null)
                return;

            // When the conversion yields null the current value is kept, so a child that yields
            // null leaves that axis as it was; sigma values still go through their clamped
            // setters.
            X = (Length?)element.Element(nameof(X)) ?? X;
            Y = (Length?)element.Element(nameof(Y)) ?? Y;
            Z = (Length?)element.Element(nameof(Z)) ?? Z;
            XSigma = (Length?)element.Element(nameof(XSigma)) ?? XSigma;
            YSigma = (Length?)element.Element(nameof(YSigma)) ?? YSigma;
            ZSigma = (Length?)element.Element(nameof(ZSigma)) ?? ZSigma;
        }

        private Vector<double> BuildSensorToBodyLeverArm()
        {
            // Dense three-element vector in metres, ordered X, Y, Z.
            return Vector<double>.Build.Dense(new[] { X.Metres, Y.Metres, Z.Metres });
        }

        public bool Equals(LeverArm other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // Compares the same six values that GetHashCode combines, so equal instances hash
            // alike.
            return _xSigma.Equals(other._xSigma) && ySigma.Equals(other.ySigma) && zSigma.Equals(other.zSigma) &&
                   X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Requires an exact type match, so an instance of a derived type is never equal to a
            // plain LeverArm here.
            if (obj.GetType() != GetType())
                return false;
            return Equals((LeverArm)obj);
        }

        public override int GetHashCode()
        {
            // Unchecked lets the repeated multiply by 397 wrap instead of throwing; each step
            // computes hash = hash * 397 ^ next, taking the sigmas first and then the offsets.
            unchecked
            {
                int hashCode = _xSigma.GetHashCode();
                hashCode = (hashCode * 397) ^ ySigma.GetHashCode();
                hashCode = (hashCode * 397) ^ zSigma.GetHashCode();
                hashCode = (hashCode * 397) ^ X.GetHashCode();
                hashCode = (hashCode * 397) ^ Y.GetHashCode();
                hashCode = (hashCode * 397) ^ Z.GetHashCode();
                return hashCode;
            }
        }
    }
}
