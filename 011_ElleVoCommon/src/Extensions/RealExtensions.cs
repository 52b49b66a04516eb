using System;

namespace ElleVo.Common.Extensions
{
    /// <summary>
    /// Tolerant comparisons of real numbers. Two values are equal when they differ by no more than
    /// an epsilon; the ordering tests (LT, GT) are strict only beyond that epsilon, and LE/GE accept
    /// values within it.
    /// </summary>
    public static class RealExtensions
    {
        /// <summary>
        /// The tolerance used when no epsilon is given.
        /// </summary>
        public const double DefaultPrecision = 1e-10;

        /// <summary>
        /// An absolute tolerance for comparing real numbers. A double converts to it implicitly, so
        /// (RealExtensions.Epsilon)0.01 and a plain 0.01 can both be passed.
        /// </summary>
        public struct Epsilon
        {
            /// <summary>The default tolerance, <see cref="DefaultPrecision"/>.</summary>
            public static readonly Epsilon Default = new Epsilon(DefaultPrecision);

            /// <summary>Tolerance for coordinates of control points: a tenth of a millimetre.</summary>
            public static readonly Epsilon ControlPointCoordinates = new Epsilon(1e-4);

            /// <summary>Tolerance for angles in degrees: a millionth of a degree.</summary>
            public static readonly Epsilon AngleDegrees = new Epsilon(1e-6);

            /// <summary>Tolerance for scale and other multiplicative factors.</summary>
            public static readonly Epsilon MultiplicativeFactor = new Epsilon(1e-9);

            public Epsilon(double value)
            {
                // The sign is dropped, so a negative epsilon acts as its magnitude.
                Value = Math.Abs(value);
            }

            /// <summary>Gets the tolerance.</summary>
            public double Value { get; }

            /// <summary>
            /// True when the two values differ by no more than the epsilon. Equal infinities are
            /// equal; NaN is never equal to anything.
            /// </summary>
            public bool IsEqual(double a, double b)
            {
                if (a == b)
                    return true;
                return Math.Abs(a - b) <= Value;
            }

            public bool IsNotEqual(double a, double b)
            {
                return !IsEqual(a, b);
            }

            public static implicit operator Epsilon(double value)
            {
                return new Epsilon(value);
            }

            public static explicit operator double(Epsilon epsilon)
            {
                return epsilon.Value;
            }

            public override string ToString()
            {
                return Value.ToString();
            }
        }

        public static bool EQ(this double a, double b) => Epsilon.Default.IsEqual(a, b);
        public static bool EQ(this double a, double b, double precision) => new Epsilon(precision).IsEqual(a, b);
        public static bool EQ(this double a, double b, Epsilon e) => e.IsEqual(a, b);

        public static bool NE(this double a, double b) => Epsilon.Default.IsNotEqual(a, b);
        public static bool NE(this double a, double b, double precision) => new Epsilon(precision).IsNotEqual(a, b);
        public static bool NE(this double a, double b, Epsilon e) => e.IsNotEqual(a, b);

        public static bool LT(this double a, double b) => LT(a, b, Epsilon.Default);
        public static bool LT(this double a, double b, double precision) => LT(a, b, new Epsilon(precision));
        public static bool LT(this double a, double b, Epsilon e) => e.IsNotEqual(a, b) && a < b;

        public static bool GT(this double a, double b) => GT(a, b, Epsilon.Default);
        public static bool GT(this double a, double b, double precision) => GT(a, b, new Epsilon(precision));
        public static bool GT(this double a, double b, Epsilon e) => e.IsNotEqual(a, b) && a > b;

        public static bool LE(this double a, double b) => LE(a, b, Epsilon.Default);
        public static bool LE(this double a, double b, double precision) => LE(a, b, new Epsilon(precision));
        public static bool LE(this double a, double b, Epsilon e) => e.IsEqual(a, b) || a < b;

        public static bool GE(this double a, double b) => GE(a, b, Epsilon.Default);
        public static bool GE(this double a, double b, double precision) => GE(a, b, new Epsilon(precision));
        public static bool GE(this double a, double b, Epsilon e) => e.IsEqual(a, b) || a > b;
    }
}
