/*
 * Vector arithmetic between projected positions (Projected3D) and engineering offsets
 * (Engineering3D). Subtracting two positions gives an offset, and adding or subtracting an offset
 * moves a position. Offsets can also be scaled, combined and turned into WPF Point3D values.
 * HalfWayTo chains three of these steps: subtract, halve, add.
 */
namespace ElleVo.Common.Coordinates {
    using System;
    using System.Windows.Media.Media3D;
    using ElleVo.Common.Units;

    public static class CoordinateExtensions {
        /// <summary>
        /// The result is this position minus the argument, component by component, so the order of
        /// the operands sets the sign of the offset.
        /// </summary>
        public static Engineering3D SubtractToEngineering3D(this Projected3D projected3D, Projected3D projected3DEnd) =>
            new Engineering3D(projected3D.Easting - projected3DEnd.Easting, projected3D.Northing - projected3DEnd.Northing, projected3D.Height - projected3DEnd.Height);

        /// <summary>
        /// Works out other minus proj, halves it and adds it back to proj; for eastings 100 and 110
        /// the offset is 10, half is 5, and the midpoint easting is 105.
        /// </summary>
        public static Projected3D HalfWayTo(this Projected3D proj, Projected3D other) {
            if (other == null) {
                throw new ArgumentNullException();
            }

            var bd = other.SubtractToEngineering3D(proj).DivideByScalar(2.0);
            var hw = proj.Plus(bd);

            return hw;
        }

        /// <summary>
        /// Easting and northing of the result are passed through ToProjected2D and height through
        /// ToElevation, so the returned position is in those units whatever units proj held.
        /// </summary>
        public static Projected3D Minus(this Projected3D proj, Engineering3D eng) {
            if (eng == null) {
                throw new ArgumentNullException();
            }

            return new Projected3D() {
                Easting = (proj.Easting - eng.X).ToProjected2D(),
                Northing = (proj.Northing - eng.Y).ToProjected2D(),
                Height = (proj.Height - eng.Z).ToElevation()
            };
        }

        public static Projected3D Plus(this Projected3D proj, Engineering3D eng) {
            if (eng == null) {
                throw new ArgumentNullException();
            }

            return new Projected3D() {
                Easting = (proj.Easting + eng.X).ToProjected2D(),
                Northing = (proj.Northing + eng.Y).ToProjected2D(),
                Height = (proj.Height + eng.Z).ToElevation()
            };
        }

        /// <summary>
        /// An invalid vector or a NaN denominator is rejected before the zero check; an infinite
        /// denominator passes both checks.
        /// </summary>
        public static Engineering3D DivideByScalar(this Engineering3D eng, double denominator) {
            if (!eng.IsValid || double.IsNaN(denominator)) {
                throw new ArgumentNullException();
            }

            if (denominator == 0) {
                throw new DivideByZeroException();
            }

            // The denominator is wrapped as a Length so that each component divides by a Length
            // through Length's own operator.
            var d = Length.FromDistance(denominator);
            return new Engineering3D(eng.X / d, eng.Y / d, eng.Z / d);
        }

        /// <summary>
        /// Only the argument is null-checked; the components are subtracted pairwise.
        /// </summary>
        public static Engineering3D Minus(this Engineering3D eng3D, Engineering3D other) {
            if (other == null) {
                throw new ArgumentNullException();
            }

            return new Engineering3D(eng3D.X - other.X, eng3D.Y - other.Y, eng3D.Z - other.Z);
        }

        public static Engineering3D Plus(this Engineering3D eng3D, Engineering3D other) {
            if (other == null) {
                throw new ArgumentNullException();
            }

            return new Engineering3D(eng3D.X + other.X, eng3D.Y + other.Y, eng3D.Z + other.Z);
        }

        /// <summary>
        /// All three components are converted to the same requested unit, unlike the Point3D
        /// property below, which uses the projected unit for X and Y and the elevation unit for Z.
        /// </summary>
        public static Point3D GetPoint3D(this Engineering3D eng3D, LengthUnit unit) {
            var x = eng3D.X.ToUnitType(unit).Value;
            var y = eng3D.Y.ToUnitType(unit).Value;
            var z = eng3D.Z.ToUnitType(unit).Value;

            return new Point3D(x, y, z);
        }

        extension(Engineering3D eng3D) {
            /// <summary>
            /// X and Y in the projected unit and Z in the elevation unit, as Projected3D.Point3D gives them. An
            /// extension, so that Engineering3D itself names no WPF type.
            /// </summary>
            public Point3D Point3D => new Point3D(eng3D.X.Projected2DValue, eng3D.Y.Projected2DValue, eng3D.Z.ElevationValue);
        }
    }
}
