/*
 * Extension methods that move positions between geographic latitude/longitude, projected grid,
 * local Engineering3D offsets and WPF Point, Point3D and Vector values. They also measure ranges,
 * bearings and vertical differences, rotate and translate offsets, and sample points along a line.
 * Most conversions and geodetic work go through the Working CRS held by the shared
 * Geodesy.Instance, which is read on every call, so changing that setting changes the results.
 * Methods that respect a position's own CrsCode look up a matching CRS in the Geodesy.Instance
 * lists instead. Offset and reference translations come in pairs: the offset form adds an offset
 * rotated by a Rotation3D and the reference form subtracts it, and their angle and Length
 * overloads build the Engineering3D and Rotation3D and then delegate. Conversion and translation
 * failures mostly return an Invalid value of the target type, while several measuring methods
 * throw ArgumentNullException on null input.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Rotations;
using ElleVo.Common.Units;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Media3D;
using Rotation3D = ElleVo.Common.Rotations.Rotation3D;

namespace ElleVo.Geodetics.Extensions
{
    /// <summary>
    /// Static holder for extension methods with no fields of its own. All shared state comes from
    /// Geodesy.Instance (its Working CRS and its CRS lists) and from CoordinatePreferences, both
    /// read afresh on each call.
    /// </summary>
    public static class CoordinateExtensions
    {
        /// <summary>
        /// Converts the Geographic3D coordinate into a Geographic2D coordinate
        /// </summary>
        public static Geographic2D ToGeographic2D(this Geographic3D geographic3D)
        {
            // Drops the elevation and keeps the same CrsCode, so the result stays in the same
            // geographic CRS. No validity check is made.
            return new Geographic2D(geographic3D.Lat, geographic3D.Lon)
            {
                CrsCode = geographic3D.CrsCode
            };
        }

        /// <summary>
        /// When height is null the elevation is zero in elevation units; a supplied height is first
        /// converted with ToElevation. Lat, Lon and CrsCode are copied unchanged.
        /// </summary>
        public static Geographic3D ToGeographic3D(this Geographic2D geographic2D, Length? height = null)
        {
            return new Geographic3D()
            {
                Lat = geographic2D.Lat,
                Lon = geographic2D.Lon,
                Elevation = height.HasValue && height.HasValue ? height.Value.ToElevation() : Length.FromElevation(0.0),
                CrsCode = geographic2D.CrsCode
            };
        }

        public static Projected2D ToProjected2D(this Geographic3D geographic3D)
        {
            // Only the horizontal part must be valid, so a position with an unusable elevation
            // still projects. An invalid latitude or longitude returns Projected2D.Invalid without
            // calling the projection.
            if (!geographic3D.Is2DValid)
            {
                return Projected2D.Invalid;
            }

            // Projects into whichever CRS Geodesy.Instance.Working holds at call time, so the same
            // input can give different grid values after that setting changes.
            return Geodesy.Instance.Working.GeoToGrid(geographic3D);
        }

        public static Projected2D ToProjected2D(this Geographic2D geographic2D)
        {
            // An invalid position returns Projected2D.Invalid instead of being passed to the
            // working projection.
            if (!geographic2D.IsValid)
            {
                return Projected2D.Invalid;
            }

            return Geodesy.Instance.Working.GeoToGrid(geographic2D);
        }

        public static Projected3D ToProjected3D(this Geographic3D geographic3D)
        {
            if (!geographic3D.Is2DValid)
            {
                return Projected3D.Invalid;
            }

            // The projected easting and northing are paired with the original elevation,
            // unchanged, as the height.
            return new Projected3D(Geodesy.Instance.Working.GeoToGrid(geographic3D), geographic3D.Elevation);
        }

        public static Geographic2D ToGeographic2D(this Projected2D projected2D)
        {
            // This is the inverse of ToProjected2D. An invalid grid position gives
            // Geographic2D.Invalid; otherwise the working CRS converts grid back to geographic.
            if (!projected2D.IsValid)
            {
                return Geographic2D.Invalid;
            }

            return Geodesy.Instance.Working.GridToGeo(projected2D);
        }

        public static Projected2D ToProjected2D(this Point point)
        {
            var crsUom = Geodesy.Instance.Working;

            // The raw X and Y are taken as already being in the working CRS unit of measure.
            // Nothing is converted; the values are only tagged with that unit and the working
            // CrsCode.
            return new Projected2D(point.X, point.Y, crsUom.UoM)
            {
                CrsCode = crsUom.CrsCode
            };
        }

        public static Projected2D ToProjected2D(this Point3D point)
        {
            var crsUom = Geodesy.Instance.Working;

            // Z is discarded. X and Y are tagged with the working unit and CrsCode, as for a 2D
            // Point.
            return new Projected2D(point.X, point.Y, crsUom.UoM)
            {
                CrsCode = crsUom.CrsCode
            };
        }

        /// <summary>
        /// Extension on double, so it reads as easting.ToProjected2D(northing). Both numbers are
        /// tagged with the working CRS unit and CrsCode without conversion.
        /// </summary>
        public static Projected2D ToProjected2D(this double easting, double northing)
        {
            var crsUom = Geodesy.Instance.Working;

            return new Projected2D(easting, northing, crsUom.UoM)
            {
                CrsCode = crsUom.CrsCode
            };
        }

        public static Engineering3D ToEngineering3D(this Point3D point)
        {
            // The plain doubles go straight to the Engineering3D constructor, so their unit is
            // whatever that constructor takes them to be. The LengthUnit overload states the unit
            // explicitly.
            return new Engineering3D(point.X, point.Y, point.Z);
        }

        public static Engineering3D ToEngineering3D(this Point3D point, LengthUnit unit)
        {
            // Each axis is wrapped with Length.FromUnit in the given unit; for example (1, 2, 3)
            // with feet gives three Length values in feet.
            return new Engineering3D(Length.FromUnit(point.X, unit), Length.FromUnit(point.Y, unit), Length.FromUnit(point.Z, unit));
        }

        public static Length ToElevation(this Point3D point)
        {
            // Z is taken as a value already in the elevation unit code, and no conversion is
            // applied.
            return new Length(point.Z, Length.ElevationUnitOfMeasureCode);
        }

        public static Point ToPoint(this Projected2D projected2D)
        {
            // Easting and northing are first converted with ToProjected2D, so Value is in the
            // projected unit when it is read into the WPF Point.
            Length e = projected2D.Easting.ToProjected2D();
            Length n = projected2D.Northing.ToProjected2D();

            return new Point(e.Value, n.Value);
        }

        public static Point3D ToPoint3D(this Projected3D projected3D)
        {
            // The horizontal axes are read in the projected-2D unit and Z in the elevation unit.
            return new Point3D(projected3D.Easting.Projected2DValue, projected3D.Northing.Projected2DValue, projected3D.Height.ElevationValue);
        }

        public static Point ToPoint(this Geographic2D geographic2D)
        {
            // Projects through the working CRS and reads Value directly, without the ToProjected2D
            // conversion used by ToPoint(Projected2D). No validity check is made first.
            var projected2D = Geodesy.Instance.Working.GeoToGrid(geographic2D);

            return new Point(projected2D.Easting.Value, projected2D.Northing.Value);
        }

        public static Point3D ToPoint3D(this Geographic2D geographic2D, Length height)
        {
            // Projects the position through the working CRS and takes the height from its
            // elevation-unit value; the position is not checked for validity.
            var projected2D = Geodesy.Instance.Working.GeoToGrid(geographic2D);

            return new Point3D(projected2D.Easting.Value, projected2D.Northing.Value, height.ElevationValue);
        }

        public static Point3D ToPoint3D(this Projected2D projected2D, Length height)
        {
            // X and Y are read in the projected-2D unit and Z in the elevation unit.
            return new Point3D(projected2D.Easting.Projected2DValue, projected2D.Northing.Projected2DValue, height.ElevationValue);
        }

        public static Point3D ToPoint3D(this Projected2D projected2D, Length height, LengthUnit uom)
        {
            // Resolves the LengthUnit to a Unit through LengthUnits.GetUnit and delegates to the
            // Unit overload.
            return ToPoint3D(projected2D, height, LengthUnits.GetUnit(uom));
        }

        public static Point3D ToPoint3D(this Projected2D projected2D, Length height, Unit uom)
        {
            // All three axes are converted to the single unit uom, unlike the overloads that read
            // projected and elevation units separately. With metres as uom, easting, northing and
            // height all come out in metres.
            double x = projected2D.Easting.ToUnitType(uom).Value;
            double y = projected2D.Northing.ToUnitType(uom).Value;
            double z = height.ToUnitType(uom).Value;

            return new Point3D(x, y, z);
        }

        public static Point3D ToPoint3DWorking(this Projected2D projected2D, Length height)
        {
            // Same unit choice as ToPoint3D(Projected2D, Length): the projected-2D unit for X and
            // Y and the elevation unit for Z.
            double x = projected2D.Easting.Projected2DValue;
            double y = projected2D.Northing.Projected2DValue;
            double z = height.ElevationValue;

            return new Point3D(x, y, z);
        }



        public static Vector ToVector(this Geographic2D geographic2D)
        {
            // Projects through the working CRS and returns the grid easting and northing as a WPF
            // Vector. It uses their Value in whatever unit GeoToGrid returned.
            var projected2D = Geodesy.Instance.Working.GeoToGrid(geographic2D);

            return new Vector(projected2D.Easting.Value, projected2D.Northing.Value);
        }

        public static string ToFormattedPositionString(this Geographic2D geographic2D, string seperator = " ")
        {
            // The format is a global preference read on every call, so the same position prints
            // differently once the preference changes.
            switch (CoordinatePreferences.DefaultCoordinateEntryFormat)
            {
                case CoordinateEntryFormat.Grid:
                    // Grid format projects through the working CRS first, then formats the grid
                    // coordinates with the same separator.
                    return geographic2D.ToProjected2D().ToFormattedString(seperator);

                // default is stacked on the Geographic case, so any format value other than Grid
                // prints latitude and longitude.
                default:
                case CoordinateEntryFormat.Geographic:
                    return geographic2D.ToFormattedString(seperator);
            }
        }

        /// <summary>
        /// Rotates the Reference position using the 3D rotation under the same circumstances as the Tie Rotation
        /// </summary>
        /// <param name="offset">3D Offset to be rotated</param>
        /// <param name="yaw">Heading</param>
        /// <param name="pitch">Pitch</param>
        /// <param name="roll">Roll</param>
        /// <returns>Rotated offset</returns>
        public static Engineering3D Rotate3D(this Engineering3D offset, Angle yaw, Angle pitch, Angle roll)
        {
            // Bad input? Reset to zero.
            if (yaw.IsInvalid) yaw = Angle.Empty;
            // Each invalid angle is replaced on its own, so a valid yaw still rotates even when
            // pitch and roll are invalid.
            if (pitch.IsInvalid) pitch = Angle.Empty;
            if (roll.IsInvalid) roll = Angle.Empty;

            // Error check for null offset
            if (offset == null)
            {
                // A null offset is returned as null, not as Engineering3D.Invalid, so callers
                // still have to test for null.
                return offset;
            }

            // Components are taken in metres, so the matrix works on plain numbers and the result
            // can be rebuilt with Length.FromMetres.
            var tieOffset = new Vector3D(offset.X.Metres, offset.Y.Metres, offset.Z.Metres);
            // The angles are passed as roll, pitch, yaw, which is the reverse of this method's own
            // parameter order.
            var rotationMatrix = Matrix3DHelpers.GetRotationMatrix(roll, pitch, yaw);

            // Transforming a Vector3D ignores any translation in the matrix, so only the rotation
            // part changes the offset.
            var result = rotationMatrix.Transform(tieOffset);

            // The rotated vector is returned in metres, whatever units the input offset used.
            return new Engineering3D(Length.FromMetres(result.X), Length.FromMetres(result.Y), Length.FromMetres(result.Z));
        }

        /// <summary>
        /// Builds a 3D (2.5D) translation matrix
        /// </summary>
        /// <param name="offsetX">X offset</param>
        /// <param name="offsetY">Y offset</param>
        /// <param name="offsetZ">Z offset</param>
        /// <returns>3D translation matrix</returns>
        public static Matrix3D GetTranslationMatrix(double offsetX, double offsetY, double offsetZ)
        {
            // A new WPF Matrix3D starts as the identity, so setting only the offsets gives an
            // unrotated translation. Offsets (5, 0, 2) move the point (1, 1, 1) to (6, 1, 3).
            return new Matrix3D
            {
                OffsetX = offsetX,
                OffsetY = offsetY,
                OffsetZ = offsetZ
            };
        }

        /// <summary>
        /// Builds a yaw rotation matrix on the XY plane
        /// </summary>
        /// <param name="angle">Heading in degrees</param>
        /// <returns>Matrix3D rotation matrix</returns>
        /// <remarks>
        /// The heading rotation matrix is given by the following matrix:
        /// [ cos(H)  -sin(H)  0  0 ]
        /// [ sin(H)   cos(H)  0  0 ]
        /// [ 0        0       1  0 ]
        /// [ 0        0       0  1 ]
        /// </remarks>
        public static Matrix3D GetHeadingRotationMatrix(Angle angle)
        {
            // An invalid angle gives the identity, so a missing heading leaves points unrotated
            // instead of failing.
            if (angle.IsInvalid)
            {
                return Matrix3D.Identity;
            }

            // Radians come from Angle, so the unit the Angle was built in does not matter to
            // Math.Cos and Math.Sin.
            var theta = angle.Radians;
            // Only the XY block is set; the rest stays identity because Matrix3D starts as the
            // identity. WPF multiplies row vectors by the matrix, so x' = x·cos + y·sin and y' =
            // −x·sin + y·cos. At 90° the point (1, 0) goes to (0, −1).
            return new Matrix3D
            {
                M11 = Math.Cos(theta),
                M12 = -Math.Sin(theta),
                M21 = Math.Sin(theta),
                M22 = Math.Cos(theta)
            };
        }

        /// <summary>
        /// Builds a pitch rotation matrix on the YZ plane
        /// </summary>
        /// <param name="angle">Pitch in degrees</param>
        /// <returns>Matrix3D rotation matrix</returns>
        /// <remarks>
        /// The pitch rotation matrix is given by the following matrix:
        /// [ 1  0        0       0 ]
        /// [ 0  cos(P)   sin(P)  0 ]
        /// [ 0  -sin(P)  cos(P)  0 ]
        /// [ 0  0        0       1 ]
        /// </remarks>
        public static Matrix3D GetPitchRotationMatrix(Angle angle)
        {
            // An invalid pitch gives the identity, as for heading, so a missing pitch leaves
            // points unrotated.
            if (angle.IsInvalid)
            {
                return Matrix3D.Identity;
            }

            var theta = angle.Radians;
            // Only the YZ block is set. With WPF row vectors, y' = y·cos − z·sin and z' = y·sin +
            // z·cos, so at 90° the point (0, 1, 0) goes to (0, 0, 1).
            return new Matrix3D
            {
                M22 = Math.Cos(theta),
                M32 = -Math.Sin(theta),
                M23 = Math.Sin(theta),
                M33 = Math.Cos(theta)
            };
        }

        /// <summary>
        /// Builds a roll rotation matrix on the XZ plane
        /// </summary>
        /// <param name="angle">Roll</param>
        /// <returns>Matrix3D rotation matrix</returns>
        /// <remarks>
        /// The roll rotation matrix is given by the following matrix:
        /// [ cos(R)  0  -sin(R)  0 ]
        /// [ 0       1   0       0 ]
        /// [ sin(R)  0   cos(R)  0 ]
        /// [ 0       0   0       1 ]
        /// </remarks>
        public static Matrix3D GetRollRotationMatrix(Angle angle)
        {
            // An invalid roll gives the identity, so a missing roll leaves points unrotated.
            if (angle.IsInvalid)
            {
                return Matrix3D.Identity;
            }

            var theta = angle.Radians;
            // Only the XZ block is set. With WPF row vectors, x' = x·cos + z·sin and z' = −x·sin +
            // z·cos, so at 90° the point (1, 0, 0) goes to (0, 0, −1).
            return new Matrix3D
            {
                M11 = Math.Cos(theta),
                M31 = Math.Sin(theta),
                M13 = -Math.Sin(theta),
                M33 = Math.Cos(theta)
            };
        }

        /// <summary>
        /// Computes the SLANT RANGE, or the direct distance between the 2 points in 3D space
        /// </summary>
        public static Length SlantRangeFrom(this Projected3D projected3D, Projected3D other)
        {
            // Both ends must be non-null; the exception that is thrown carries no parameter name.
            if (projected3D == null || other == null)
            {
                throw new ArgumentNullException();
            }

            // Each axis difference is squared as a Length. From (0, 0, 0) to (3, 4, 12) the
            // squares are 9, 16 and 144, which sum to 169.
            var deltaXSquared = (projected3D.Easting - other.Easting).Squared();
            var deltaYSquared = (projected3D.Northing - other.Northing).Squared();
            var deltaZSquared = (projected3D.Height - other.Height).Squared();

            var srSquared = deltaXSquared + deltaYSquared + deltaZSquared;

            // The square root of 169 gives 13, and ToDistance then expresses it in the distance
            // unit.
            var slantRange = srSquared.SquareRoot();

            return slantRange.ToDistance();
        }

        /// <summary>
        /// Computes the distance between the two points projected onto their xy plane
        /// </summary>
        public static Length HorizontalRangeFrom(this Projected3D projected3D, Projected3D other)
        {
            if (projected3D == null || other == null)
            {
                throw new ArgumentNullException();
            }

            // Height is ignored, so the pair (0, 0, 0) and (3, 4, 12) gives 5.
            var deltaXSquared = (projected3D.Easting - other.Easting).Squared();
            var deltaYSquared = (projected3D.Northing - other.Northing).Squared();

            var srSquared = deltaXSquared + deltaYSquared;

            var slantRange = srSquared.SquareRoot();

            return slantRange.ToDistance();
        }

        public static Length HorizontalRangeFrom(this Projected2D projected2D, Projected2D other)
        {
            if (projected2D is null || other is null)
            {
                throw new ArgumentNullException();
            }

            // Same sum of squares as the 3D overload, on easting and northing only.
            var deltaXSquared = (projected2D.Easting - other.Easting).Squared();
            var deltaYSquared = (projected2D.Northing - other.Northing).Squared();

            var srSquared = deltaXSquared + deltaYSquared;

            var slantRange = srSquared.SquareRoot();

            return slantRange.ToDistance();
        }

        public static Projected2D Lerp(this Projected2D from, Projected2D to, Length distance)
        {
            if (from is null || to is null)
            {
                throw new ArgumentNullException();
            }

            // The direction from from to to is reduced to a unit vector, so the segment length
            // only sets the direction.
            var deltaEasting = to.Easting - from.Easting;
            var deltaNorthing = to.Northing - from.Northing;

            var v = new Vector(deltaEasting.Projected2DValue, deltaNorthing.Projected2DValue);
            v.Normalize();

            // distance is not limited to the segment. From (0, 0) toward (3, 4) with distance 10
            // the result is (6, 8), which lies beyond to.
            var vScaled = v * distance.Projected2DValue;

            // The result keeps the CrsCode of from.
            return new Projected2D(from.Easting + Length.FromProjected2D(vScaled.X), from.Northing + Length.FromProjected2D(vScaled.Y))
            {
                CrsCode = from.CrsCode
            };
        }

        /// <summary>
        /// sf is a plain fraction of the segment and is not range-checked. From (0, 0) to (10, 20),
        /// sf 0.5 gives (5, 10) and sf 2 gives (20, 40).
        /// </summary>
        public static Projected2D Lerp(this Projected2D from, Projected2D to, double sf)
        {
            var deltaEasting = (to.Easting - from.Easting) * sf;
            var deltaNorthing = (to.Northing - from.Northing) * sf;

            return new Projected2D(from.Easting + deltaEasting, from.Northing + deltaNorthing)
            {
                CrsCode = from.CrsCode
            };
        }

        public static Length HorizontalDistanceAlongLineTo(this Projected3D start, Projected3D end, Projected3D point)
        {
            // Only end and point are checked; a null in either returns Length.Invalid instead of
            // throwing.
            if (end == null || point == null)
            {
                return Length.Invalid;
            }

            // Qualified with the full namespace because, inside this class, the bare name
            // CoordinateExtensions means this class rather than the one in
            // ElleVo.Common.Coordinates.
            var lineDelta = ElleVo.Common.Coordinates.CoordinateExtensions.SubtractToEngineering3D(end, start);
            // Z is forced to zero, so height differences do not affect the result.
            var u = new Vector3D(lineDelta.X.DistanceValue, lineDelta.Y.DistanceValue, 0);

            var pointDelta = ElleVo.Common.Coordinates.CoordinateExtensions.SubtractToEngineering3D(point, start);
            var v = new Vector3D(pointDelta.X.DistanceValue, pointDelta.Y.DistanceValue, 0);

            // Vector projection of v onto u, computed as (u·v / u·u)·u. With start (0, 0), end
            // (10, 0) and point (4, 3) the projection is (4, 0), whose length is 4.
            var projection = Vector3D.Multiply(Vector3D.DotProduct(u, v) / Vector3D.DotProduct(u, u), u);

            // Vector3D.Length is never negative, so a point behind start, such as (−4, 3), also
            // gives 4. The result is a distance, not a signed station.
            return Length.FromDistance(projection.Length);
        }

        public static Length HorizontalDistanceAlongLineTo(this Projected2D start, Projected2D end, Projected2D point)
        {
            if (end == null || point == null)
            {
                return Length.Invalid;
            }

            // Works in metres taken from each Length, so both axes share one unit.
            var u = new Vector(end.Easting.Metres - start.Easting.Metres, end.Northing.Metres - start.Northing.Metres);
            // Vector.Multiply of two Vectors is their dot product, here the squared length of u.
            var magSq = Vector.Multiply(u, u);

            var v = new Vector(point.Easting.Metres - start.Easting.Metres, point.Northing.Metres - start.Northing.Metres);

            // Same projection (v·u / u·u)·u as the 3D overload; the length of the result in metres
            // is unsigned.
            var projection = Vector.Multiply(v, u) / magSq * u;

            return Length.FromMetres(projection.Length);
        }

        /// <summary>
        /// Computes the difference in Elevation/Height between the 2 points in 3D space
        /// </summary>
        public static Length VerticalDistanceFrom(this Projected3D projected3D, Projected3D other)
        {
            if (projected3D == null || other == null)
            {
                throw new ArgumentNullException();
            }

            // The result is other minus this, both read from Depth converted to elevation. With 5
            // here and 8 for other the result is 3.
            return other.Depth.ToElevation() - projected3D.Depth.ToElevation();
        }

        public static Length VerticalDistanceTo(this Projected3D projected3D, Projected3D other)
        {
            if (projected3D == null || other == null)
            {
                throw new ArgumentNullException();
            }
            // Negates VerticalDistanceFrom, so the same pair gives −3.
            return projected3D.VerticalDistanceFrom(other).Inverse();
        }

        /// <summary>
        /// Computes the immediate bearing/direction between this 3D coordinate and another
        /// </summary>
        public static Angle DirectionTo(this Projected3D projected3D, Projected3D other)
        {
            if (projected3D == null || other == null)
            {
                throw new ArgumentNullException();
            }

            // The Common-namespace subtraction is used for the same name-clash reason. Only the X
            // and Y of the difference feed the bearing, so height is ignored.
            var deltaV = ElleVo.Common.Coordinates.CoordinateExtensions.SubtractToEngineering3D(other, projected3D);
            // Angle.Bearing takes the east and north differences, and NormalizePositive is applied
            // to its result.
            return Angle.Bearing(deltaV.X, deltaV.Y).NormalizePositive();
        }

        public static Angle DirectionTo(this Projected2D projected2D, Projected2D other)
        {
            if (projected2D is null || other is null)
            {
                throw new ArgumentNullException();
            }

            var deltaE = other.Easting - projected2D.Easting;
            var deltaN = other.Northing - projected2D.Northing;

            // Same bearing rule as the 3D overload, taken from the easting and northing
            // differences from this position to other.
            return Angle.Bearing(deltaE, deltaN).NormalizePositive();
        }

        /// <summary>
        /// Computes the immediate bearing/direction between this 3D coordinate and another
        /// </summary>
        public static Angle DirectionFrom(this Projected3D projected3D, Projected3D other)
        {
            if (projected3D == null || other == null)
            {
                throw new ArgumentNullException();
            }

            // Swaps the roles, so this is the bearing from other to this position, the reverse of
            // DirectionTo.
            return other.DirectionTo(projected3D);
        }

        public static Angle DirectionFrom(this Projected2D projected2D, Projected2D other)
        {
            if (projected2D is null || other is null)
            {
                throw new ArgumentNullException();
            }

            // Swaps the roles as in the 3D overload, giving the bearing from other to this
            // position.
            return other.DirectionTo(projected2D);
        }

        public static Projected2D MoveBy(this Projected2D origin, Angle bearing, Length distance)
        {
            // The bearing is measured clockwise from grid north: sin gives the easting part and
            // cos the northing part. 100 m at 90° adds about 100 to easting and nothing to
            // northing, and at 180° it subtracts 100 from northing.
            var thetaR = bearing.Radians;

            var deltaEasting = distance * Math.Sin(thetaR);
            var deltaNorthing = distance * Math.Cos(thetaR);

            return new Projected2D(origin.Easting + deltaEasting, origin.Northing + deltaNorthing);
        }

        #region Old Crow Center Position

        /// <summary>
        /// Translates a Geographic2D to an offset position
        /// </summary>
        /// <param name="geographic2D">Reference Geographic2D</param>
        /// <param name="offsetX">3D offset in x-axis (Easting) </param>
        /// <param name="offsetY">3D offset in y-axis (Northing) </param>
        /// <param name="offsetZ">3D offset in z-axis (Height) </param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic2D</returns>
        public static Geographic2D TranslateToOffsetPosition(this Geographic2D geographic2D, Length offsetX, Length offsetY, Length offsetZ, Angle pitch, Angle roll, Angle heading)
        {
            // Any exception while building or applying the rotation becomes Geographic2D.Invalid,
            // so callers test for Invalid rather than catching.
            try
            {
                if (!geographic2D.IsValid)
                {
                    return Geographic2D.Invalid;
                }

                // The three offsets become one Engineering3D. Rotation3D receives heading, pitch,
                // roll, which is not this method's parameter order.
                var engineering3DStart = new Engineering3D(offsetX, offsetY, offsetZ);
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic2D.TranslateToOffsetPosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic2D to an offset position
        /// </summary>
        /// <param name="geographic2D">Reference Geographic2D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic2D</returns>
        public static Geographic2D TranslateToOffsetPosition(this Geographic2D geographic2D, Engineering3D engineering3DStart, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                // No position check here; the Rotation3D overload checks both the position and the
                // rotation.
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic2D.TranslateToOffsetPosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic2D to an offset position
        /// </summary>
        /// <param name="geographic2D">Reference Geographic2D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Geographic2D</returns>
        public static Geographic2D TranslateToOffsetPosition(this Geographic2D geographic2D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                // Both the position and the rotation must be valid; otherwise Invalid is returned
                // without any computation.
                if (geographic2D.IsValid && rotation3D.IsValid)
                {
                    // The offset is rotated first, and its rotated X and Y are then added to
                    // longitude and latitude below.
                    var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);

                    double latDegreesPerMeter = 0.0;
                    double lonDegreesPerMeter = 0.0;
                    // The two scale factors are filled through the ref arguments once, at the
                    // start latitude, and used for the whole offset. A long offset therefore uses
                    // the start latitude's scale throughout.
                    Geodesy.Instance.Working.MetersPerDegree(geographic2D.Lat.DecimalDegrees, ref latDegreesPerMeter, ref lonDegreesPerMeter);

                    // Y moves latitude and X moves longitude. The rotated Z is dropped because the
                    // result is 2D, and the CrsCode is carried over.
                    return new Geographic2D(geographic2D.Lat + (rotateTranslate.Y.Metres * latDegreesPerMeter), geographic2D.Lon + (rotateTranslate.X.Metres * lonDegreesPerMeter), geographic2D.CrsCode);
                }
                return Geographic2D.Invalid;
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic3D to an offset position
        /// </summary>
        /// <param name="geographic3D">Reference Geographic3D</param>
        /// <param name="offsetX">3D offset in x-axis (East) </param>
        /// <param name="offsetY">3D offset in y-axis (North) </param>
        /// <param name="offsetZ">3D offset in z-axis (Height)</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic3D</returns>
        public static Geographic3D TranslateToOffsetPosition(this Geographic3D geographic3D, Length offsetX, Length offsetY, Length offsetZ, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                // Same as the 2D overload but without a position validity check; any exception
                // yields Geographic3D.Invalid.
                var engineering3DStart = new Engineering3D(offsetX, offsetY, offsetZ);
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic3D.TranslateToOffsetPosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic3D to an offset position
        /// </summary>
        /// <param name="geographic3D">Reference Geographic3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic3D</returns>
        public static Geographic3D TranslateToOffsetPosition(this Geographic3D geographic3D, Engineering3D engineering3DStart, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic3D.TranslateToOffsetPosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic3D to an offset position
        /// </summary>
        /// <param name="geographic3D">Reference Geographic3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Geographic3D</returns>
        public static Geographic3D TranslateToOffsetPosition(this Geographic3D geographic3D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                // Unlike the 2D overload, neither the position nor the rotation is checked for
                // validity before use.
                var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);

                double latDegreesPerMeter = 0.0;
                double lonDegreesPerMeter = 0.0;
                // Scale factors are taken at the start latitude, as in the 2D overload.
                Geodesy.Instance.Working.MetersPerDegree(geographic3D.Lat.DecimalDegrees, ref latDegreesPerMeter, ref lonDegreesPerMeter);

                // Lat and Lon move as in the 2D overload. The rotated Z is added to the elevation
                // after both are converted to elevation units.
                return new Geographic3D
                {
                    Lat = geographic3D.Lat + (rotateTranslate.Y.Metres * latDegreesPerMeter),
                    Lon = geographic3D.Lon + (rotateTranslate.X.Metres * lonDegreesPerMeter),
                    Elevation = geographic3D.Elevation.ToElevation() + rotateTranslate.Z.ToElevation(),
                    CrsCode = geographic3D.CrsCode
                };
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected3D to an offset position
        /// </summary>
        /// <param name="projected3D">Reference Projected3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Projected3D</returns>
        public static Projected3D TranslateToOffsetPosition(this Projected3D projected3D, Engineering3D engineering3DStart, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                // An invalid position returns Invalid before the rotation is built.
                if (!projected3D.IsValid)
                {
                    return Projected3D.Invalid;
                }

                var rotation3D = new Rotation3D(heading, pitch, roll);
                return projected3D.TranslateToOffsetPosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Projected3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected3D to an offset position
        /// </summary>
        /// <param name="projected3D">Reference Projected3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Projected3D</returns>
        public static Projected3D TranslateToOffsetPosition(this Projected3D projected3D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);
                // Each component is converted to the projected-2D unit, or to the elevation unit
                // for height, before adding, so offset and position are summed in the same unit.
                return new Projected3D(projected3D.Easting.ToProjected2D() + rotateTranslate.X.ToProjected2D(), projected3D.Northing.ToProjected2D() + rotateTranslate.Y.ToProjected2D(), projected3D.Height.ToElevation() + rotateTranslate.Z.ToElevation())
                {
                    CrsCode = projected3D.CrsCode
                };
            }
            catch
            {
                return Projected3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected2D to an offset position
        /// </summary>
        /// <param name="projected2D">Reference Projected2D</param>
        /// <param name="xOffset">Easting Offset</param>
        /// <param name="yOffset">Northing Offset</param>
        /// <param name="heading">Heading</param>
        /// <returns>Projected2D</returns>
        public static Projected2D TranslateToOffsetPosition(this Projected2D projected2D, Length xOffset, Length yOffset, Angle heading)
        {
            try
            {
                if (!projected2D.IsValid)
                {
                    return Projected2D.Invalid;
                }

                // The height offset is a default Length. The rotation uses heading in decimal
                // degrees with zero pitch and roll, so only heading turns the offset.
                var engineering3DStart = new Engineering3D(xOffset, yOffset, default(Length));
                var rotation3D = new Rotation3D(heading.DecimalDegrees, 0, 0);
                return projected2D.TranslateToOffsetPosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Projected2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected2D to an offset position
        /// </summary>
        /// <param name="projected2D">Reference Projected2D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Projected2D</returns>
        public static Projected2D TranslateToOffsetPosition(this Projected2D projected2D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);
                // The rotated Z is discarded; only easting and northing move, and the CrsCode is
                // kept.
                return new Projected2D(projected2D.Easting.ToProjected2D() + rotateTranslate.X.ToProjected2D(), projected2D.Northing.ToProjected2D() + rotateTranslate.Y.ToProjected2D())
                {
                    CrsCode = projected2D.CrsCode
                };
            }
            catch
            {
                return Projected2D.Invalid;
            }
        }

        #endregion

        #region Old Reference Center Position

        /// <summary>
        /// Translates a Geographic2D to a reference position
        /// </summary>
        /// <param name="geographic2D">Reference Geographic2D</param>
        /// <param name="offsetX">3D offset in x-axis (Easting) </param>
        /// <param name="offsetY">3D offset in y-axis (Northing) </param>
        /// <param name="offsetZ">3D offset in z-axis (Height) </param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic2D</returns>
        public static Geographic2D TranslateToReferencePosition(this Geographic2D geographic2D, Length offsetX, Length offsetY, Length offsetZ, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                if (!geographic2D.IsValid)
                {
                    return Geographic2D.Invalid;
                }

                // Reverses TranslateToOffsetPosition by subtracting the rotated offset instead of
                // adding it. For a projected position, easting 1000 with rotated X of 10 goes to
                // 1010 and back to 1000.
                var engineering3DStart = new Engineering3D(offsetX, offsetY, offsetZ);
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic2D.TranslateToReferencePosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic2D to a reference position
        /// </summary>
        /// <param name="geographic2D">Reference Geographic2D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic2D</returns>
        public static Geographic2D TranslateToReferencePosition(this Geographic2D geographic2D, Engineering3D engineering3DStart, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                // An invalid position returns here; the Rotation3D overload checks it again
                // together with the rotation.
                if (!geographic2D.IsValid)
                {
                    return Geographic2D.Invalid;
                }

                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic2D.TranslateToReferencePosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic2D to a reference position
        /// </summary>
        /// <param name="geographic2D">Reference Geographic2D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Geographic2D</returns>
        public static Geographic2D TranslateToReferencePosition(this Geographic2D geographic2D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                // Both the position and the rotation must be valid, as in the offset-position
                // counterpart.
                if (geographic2D.IsValid && rotation3D.IsValid)
                {
                    var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);

                    double latDegreesPerMeter = 0.0;
                    double lonDegreesPerMeter = 0.0;
                    // Scale factors come from the latitude of the position passed in. When that is
                    // an offset position, the reverse step uses the offset latitude's scale rather
                    // than the reference latitude's scale.
                    Geodesy.Instance.Working.MetersPerDegree(geographic2D.Lat.DecimalDegrees, ref latDegreesPerMeter, ref lonDegreesPerMeter);

                    // The rotated Y, in degrees, is subtracted from latitude and the rotated X
                    // from longitude; Z is dropped.
                    return new Geographic2D(geographic2D.Lat - (rotateTranslate.Y.Metres * latDegreesPerMeter), geographic2D.Lon - (rotateTranslate.X.Metres * lonDegreesPerMeter), geographic2D.CrsCode);
                }
                return Geographic2D.Invalid;
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic3D to a reference position
        /// </summary>
        /// <param name="geographic3D">Reference Geographic3D</param>
        /// <param name="offsetX">3D offset in x-axis (Easting) </param>
        /// <param name="offsetY">3D offset in y-axis (Northing) </param>
        /// <param name="offsetZ">3D offset in z-axis (Height) </param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic3D</returns>
        public static Geographic3D TranslateToReferencePosition(this Geographic3D geographic3D, Length offsetX, Length offsetY, Length offsetZ, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                // Each offset is converted with ToDistance before the Engineering3D is built,
                // unlike the offset-position counterpart, which passes the Lengths through as
                // given.
                var engineering3DStart = new Engineering3D(offsetX.ToDistance(), offsetY.ToDistance(), offsetZ.ToDistance());
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic3D.TranslateToReferencePosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic3D to a reference position
        /// </summary>
        /// <param name="geographic3D">Reference Geographic3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Geographic3D</returns>
        public static Geographic3D TranslateToReferencePosition(this Geographic3D geographic3D, Engineering3D engineering3DStart, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return geographic3D.TranslateToReferencePosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Geographic3D to a reference position
        /// </summary>
        /// <param name="geographic3D">Reference Geographic3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Geographic3D</returns>
        public static Geographic3D TranslateToReferencePosition(this Geographic3D geographic3D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                // No validity checks here; an exception from the rotation or the scale lookup
                // yields Geographic3D.Invalid.
                var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);

                double latDegreesPerMeter = 0.0;
                double lonDegreesPerMeter = 0.0;
                Geodesy.Instance.Working.MetersPerDegree(geographic3D.Lat.DecimalDegrees, ref latDegreesPerMeter, ref lonDegreesPerMeter);

                // The rotated Z is subtracted from the elevation, both in elevation units.
                return new Geographic3D
                {
                    Lat = geographic3D.Lat - (rotateTranslate.Y.Metres * latDegreesPerMeter),
                    Lon = geographic3D.Lon - (rotateTranslate.X.Metres * lonDegreesPerMeter),
                    Elevation = geographic3D.Elevation.ToElevation() - rotateTranslate.Z.ToElevation(),
                    CrsCode = geographic3D.CrsCode
                };
            }
            catch
            {
                return Geographic3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected3D to a reference position
        /// </summary>
        /// <param name="projected3D">Reference Projected3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="pitch">The angle our subject is pitched up or down</param>
        /// <param name="roll">The angle our subject is rolled left or right</param>
        /// <param name="heading">Heading</param>
        /// <returns>Projected3D</returns>
        public static Projected3D TranslateToReferencePosition(this Projected3D projected3D, Engineering3D engineering3DStart, Angle pitch, Angle roll, Angle heading)
        {
            try
            {
                // No validity check before delegating; the Rotation3D overload turns failures into
                // Projected3D.Invalid.
                var rotation3D = new Rotation3D(heading, pitch, roll);
                return projected3D.TranslateToReferencePosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Projected3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected3D to a reference position
        /// </summary>
        /// <param name="projected3D">Reference Projected3D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Projected3D</returns>
        public static Projected3D TranslateToReferencePosition(this Projected3D projected3D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);
                // Each axis is subtracted after conversion to projected-2D or elevation units;
                // easting 1010 minus rotated X of 10 gives 1000.
                return new Projected3D(projected3D.Easting.ToProjected2D() - rotateTranslate.X.ToProjected2D(), projected3D.Northing.ToProjected2D() - rotateTranslate.Y.ToProjected2D(), projected3D.Height.ToElevation() - rotateTranslate.Z.ToElevation())
                {
                    CrsCode = projected3D.CrsCode
                };
            }
            catch
            {
                return Projected3D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected2D to a reference position
        /// </summary>
        /// <param name="projected2D">Reference Projected2D</param>
        /// <param name="xOffset">Easting Offset</param>
        /// <param name="yOffset">Northing Offset</param>
        /// <param name="heading">Heading</param>
        /// <returns>Projected2D</returns>
        public static Projected2D TranslateToReferencePosition(this Projected2D projected2D, Length xOffset, Length yOffset, Angle heading)
        {
            try
            {
                if (!projected2D.IsValid)
                {
                    return Projected2D.Invalid;
                }

                // The height offset is a default Length, and only heading, in decimal degrees,
                // rotates the offset.
                var engineering3DStart = new Engineering3D(xOffset, yOffset, default(Length));
                var rotation3D = new Rotation3D(heading.DecimalDegrees, 0, 0);
                return projected2D.TranslateToReferencePosition(engineering3DStart, rotation3D);
            }
            catch
            {
                return Projected2D.Invalid;
            }
        }

        /// <summary>
        /// Translates a Projected2D to a reference position
        /// </summary>
        /// <param name="projected2D">Reference Projected2D</param>
        /// <param name="engineering3DStart">Engineering3D offset</param>
        /// <param name="rotation3D">Rotation</param>
        /// <returns>Projected2D</returns>
        public static Projected2D TranslateToReferencePosition(this Projected2D projected2D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            try
            {
                var rotateTranslate = rotation3D.TranslateEngineering3D(engineering3DStart);
                // The rotated Z is not used, and the result keeps the input CrsCode.
                return new Projected2D(projected2D.Easting.ToProjected2D() - rotateTranslate.X.ToProjected2D(), projected2D.Northing.ToProjected2D() - rotateTranslate.Y.ToProjected2D())
                {
                    CrsCode = projected2D.CrsCode
                };
            }
            catch
            {
                return Projected2D.Invalid;
            }
        }

        #endregion

        public static Projected3D Interpolate(this Projected3D start, Projected3D end, double scaleFactor)
        {
            // scaleFactor must lie in the range 0 to 1 inclusive; any value outside it throws
            // before interpolating.
            if (scaleFactor < 0 || scaleFactor > 1)
            {
                throw new ArgumentNullException();
            }

            // Linear interpolation on each axis: start easting 100, end easting 200 and
            // scaleFactor 0.25 give 125.
            var easting = start.Easting + (end.Easting - start.Easting) * scaleFactor;
            var northing = start.Northing + (end.Northing - start.Northing) * scaleFactor;
            var height = start.Height + (end.Height - start.Height) * scaleFactor;

            return new Projected3D(easting, northing, height);
        }

        public static Geographic3D RigorousTranslateToOffsetPosition(this Geographic3D geographic3D, Engineering3D engineering3DStart, Angle heading, Angle pitch, Angle roll)
        {
            // An empty offset needs no rotation, so a new Geographic3D is built from the same 2D
            // position and elevation.
            if (engineering3DStart.IsEmpty)
            {
                return new Geographic3D(geographic3D.ToGeographic2D(), geographic3D.Elevation);
            }

            return geographic3D.RigorousTranslateToOffsetPosition(engineering3DStart, new Rotation3D(heading, pitch, roll));
        }

        public static Geographic3D RigorousTranslateToOffsetPosition(this Geographic3D geographic3D, Engineering3D engineering3DStart, Rotation3D rotation3D)
        {
            // A position in the working CRS, matched by either the CRS's own code or its
            // geographic 2D code, is handled by the working CRS.
            if (geographic3D.CrsCode == Geodesy.Instance.Working.CrsCode || geographic3D.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
            {
                return Geodesy.Instance.Working.RigorousTranslateToOffsetPosition(geographic3D, engineering3DStart, rotation3D);
            }

            // Otherwise the first horizontal CRS with the same code is looked up. FirstOrDefault
            // gives null when none matches, and null fails the type test below.
            var crs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == geographic3D.CrsCode);

            // Only a CRS that implements IGeographic2DCrs can do the translation; any other match,
            // or no match, gives Geographic3D.Invalid.
            if (crs is IGeographic2DCrs g2d)
            {
                return g2d.RigorousTranslateToOffsetPosition(geographic3D, engineering3DStart, rotation3D);
            }
            return Geographic3D.Invalid;
        }

        public static Geocentric ToGeocentric(this Geographic3D geographic3D)
        {
            // Same CRS choice as RigorousTranslateToOffsetPosition: the working CRS when the code
            // matches it, else a matching IGeographic2DCrs, else Geocentric.Invalid.
            if (geographic3D.CrsCode == Geodesy.Instance.Working.CrsCode || geographic3D.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
            {
                return Geodesy.Instance.Working.ToGeocentric(geographic3D);
            }

            var crs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == geographic3D.CrsCode);

            if (crs is IGeographic2DCrs g2d)
            {
                return g2d.ToGeocentric(geographic3D);
            }
            return Geocentric.Invalid;
        }

        public static Engineering3D DifferenceENU(this Geographic3D from, Geographic3D to)
        {
            // The CRS is chosen from the CrsCode of from alone; to is passed unchanged to
            // DifferenceGeocentric.
            if (from.CrsCode == Geodesy.Instance.Working.CrsCode || from.CrsCode == Geodesy.Instance.Working.Geog2DCrsCode)
            {
                return Geodesy.Instance.Working.DifferenceGeocentric(from, to);
            }

            var crs = Geodesy.Instance.AllAvailableHorizontalCrs.FirstOrDefault(s => s.CrsCode == from.CrsCode);

            if (crs is IGeographic2DCrs g2d)
            {
                return g2d.DifferenceGeocentric(from, to);
            }
            return Engineering3D.Invalid;
        }

        public static IEnumerable<Geographic2D> GetPointsOnLine(this Geographic2D start, Geographic2D end, Length gridInterval)
        {
            // A CrsCode of 0 means the working CRS. Any other code must match a Geog2DCrsCode in
            // Geographic2DSystems, because First throws InvalidOperationException when none does.
            // This is an iterator, so the lookup and that exception happen on the first MoveNext,
            // not at the call.
            var geo2DCrs = start.CrsCode != 0 ?
                Geodesy.Instance.Geographic2DSystems.First(i => i.Geog2DCrsCode == start.CrsCode) :
                Geodesy.Instance.Working;

            // Inverse gives the range and initial bearing from start to end. Each inner point is
            // then placed by Direct from start along that single bearing.
            var rb = geo2DCrs.Inverse(start, end);

            yield return start;

            // Points lie at whole multiples of gridInterval strictly below the range. Range 250
            // with interval 100 yields start, 100, 200, end, while a range of exactly 200 yields
            // start, 100, end. gridInterval must be positive for the loop to end.
            for (var distance = gridInterval; distance < rb.Range; distance += gridInterval)
            {
                var point = geo2DCrs.Direct(start, distance, rb.Bearing);
                yield return point;
            }

            // start and end are both yielded even when they coincide.
            yield return end;
        }

        public static IEnumerable<Geographic2DStation> GetPointsOnLine(this Geographic2D start, Geographic2D end, Length interval, Length stationAtStart, bool isStationingForward)
        {
            var geo2DCrs = start.CrsCode != 0 ?
                Geodesy.Instance.Geographic2DSystems.First(i => i.Geog2DCrsCode == start.CrsCode) :
                Geodesy.Instance.Working;

            var rb = geo2DCrs.Inverse(start, end);
            // station counts whole intervals from stationAtStart, up or down according to
            // isStationingForward.
            var station = stationAtStart;
            yield return new Geographic2DStation(start, station);

            for (var distance = interval; distance < rb.Range; distance += interval)
            {
                var point = geo2DCrs.Direct(start, distance, rb.Bearing);
                // With range 250, interval 100 and stationAtStart 1000 going forward, start and
                // the two inner points get stations 1000, 1100 and 1200.
                station = isStationingForward ? station + interval : station - interval;
                yield return new Geographic2DStation(point, station);
            }

            // The end station adds the true range, not a whole number of intervals, so the example
            // ends at 1250, or 750 when stationing backwards.
            yield return new Geographic2DStation(end, isStationingForward ? stationAtStart + rb.Range : stationAtStart - rb.Range);
        }

        public static IEnumerable<Geographic2DStation> GetPointsOnLine(this Geographic2D start, Geographic2D end, Length gridInterval, Length gridStationAtStart, Length gridStationAtEnd)
        {
            // The requested interval is passed through MathHelpers.Clamp with bounds of 1 m and
            // 1000 m.
            gridInterval = MathHelpers.Clamp(gridInterval, Length.FromMetres(1.0), Length.FromMetres(1000.0));

            var geo2DCrs = start.CrsCode != 0 ?
                Geodesy.Instance.Geographic2DSystems.First(i => i.Geog2DCrsCode == start.CrsCode) :
                Geodesy.Instance.Working;

            var rb = geo2DCrs.Inverse(start, end);

            // The start is yielded before any checks, so a caller receives it even if the
            // scale-factor check below throws.
            yield return new Geographic2DStation(start, gridStationAtStart);

            // Inner points are made only when the true range reaches one grid interval, compared
            // by GE with a tolerance argument of 1.0. Otherwise only start and end are yielded.
            if (rb.Range.GE(gridInterval, 1.0))
            {
                // The direction comes from the station values: a higher end station means
                // stationing forward. gridRange is the absolute difference of the two stations.
                var isStationingForward = gridStationAtEnd > gridStationAtStart;
                var gridRange = isStationingForward ? gridStationAtEnd - gridStationAtStart : gridStationAtStart - gridStationAtEnd;

                // Ratio of grid distance to true distance along the line; a grid range of 999.6 m
                // over a true range of 1000 m gives 0.9996.
                var scaleFactor = gridRange.Metres / rb.Range.Metres;

                // NaN or a ratio outside 0.5 to 1.5 is rejected with ArgumentException. Because
                // this is an iterator, the exception surfaces during enumeration, after start has
                // been yielded.
                if (double.IsNaN(scaleFactor) || scaleFactor < 0.5 || scaleFactor > 1.5)
                {
                    throw new ArgumentException($"Invaid scale factor: {scaleFactor:F5}");
                }

                // Converts the grid step into true distance along the line: a 100 m grid step at
                // 0.9996 is about 100.04 m of true distance.
                var trueInterval = gridInterval / scaleFactor;
                var trueDistance = trueInterval;

                // Without the alignment below, the first inner point is one full grid interval
                // from the start station.
                var gridStation = isStationingForward ? gridStationAtStart + gridInterval : gridStationAtStart - gridInterval;

                // Establish True Distance Start position
                var remainder = gridStationAtStart.Metres % gridInterval.Metres;
                // The remainder of the start station over the interval places it between grid
                // multiples. A remainder over 1 m snaps the first inner point to the next multiple
                // in the stationing direction. Forward from 1250 with interval 100, the remainder
                // is 50 and the first station is 1300; backward, the offset is 50 and the first
                // station is 1200. C# % keeps the sign of the dividend, so a negative start
                // station never passes this test.
                if (remainder > 1)
                {
                    var gridOffset = isStationingForward ? gridInterval.Metres - remainder : remainder;
                    // The grid offset is turned into true distance with the same scale factor.
                    trueDistance = Length.FromMetres(gridOffset / scaleFactor);
                    gridStation = isStationingForward ? gridStationAtStart + Length.FromMetres(gridOffset) : gridStationAtStart - Length.FromMetres(gridOffset);
                }

                // Points continue while the true distance is less than the range, compared by LT
                // with a tolerance argument of 0.5.
                while (trueDistance.LT(rb.Range, 0.5))
                {
                    // Each point is placed by Direct from start with the initial bearing at the
                    // accumulated true distance, and is labelled with its grid station.
                    var point = geo2DCrs.Direct(start, trueDistance, rb.Bearing);
                    yield return new Geographic2DStation(point, gridStation);

                    trueDistance += trueInterval;
                    gridStation = isStationingForward ? gridStation + gridInterval : gridStation - gridInterval;
                }
            }

            // The end is labelled with the supplied end station, not a computed one.
            yield return new Geographic2DStation(end, gridStationAtEnd);
        }

        public static IEnumerable<Geographic2DStation> GetPointsOnLine(this Geographic2D start, Angle azimuth, Length totalDistance, Length interval, Length startingOffset, Length stationAtStart, bool isStationingForward)
        {
            // Same CRS choice as the other overloads; a code with no match makes First throw
            // during enumeration.
            var geo2DCrs = start.CrsCode != 0 ?
                Geodesy.Instance.Geographic2DSystems.First(i => i.Geog2DCrsCode == start.CrsCode) :
                Geodesy.Instance.Working;

            // The station is offset here and advanced by one interval after each yield. With
            // start 0, offset 10 and interval 20 going forward, the first point at 10 m is
            // stationed 10.
            var station = isStationingForward ? stationAtStart + startingOffset : stationAtStart - startingOffset; 
            // Only the sampled distances are yielded, with no separate start or end point: the
            // first is at startingOffset and the last is the final multiple below totalDistance.
            // When totalDistance is not greater than startingOffset, nothing is yielded.
            for (var distance = startingOffset; distance < totalDistance; distance += interval)
            {
                // Every point is placed by Direct from start along the fixed azimuth.
                var point = geo2DCrs.Direct(start, distance, azimuth);
                yield return new Geographic2DStation(point, station);
                station = isStationingForward ? station + interval : station - interval;
            }
        }

        public static Length DistanceTo(this Geographic2D start, Geographic2D end)
        {
            // A code of 0, or the working CRS's Geog2D code, uses the working CRS. Any other code
            // is searched with FirstOrDefault, and no match gives null.
            var geo2DCrs = start.CrsCode != 0 && start.CrsCode != Geodesy.Instance.Working.Geog2DCrsCode
                ? Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.Geog2DCrsCode == start.CrsCode) 
                : Geodesy.Instance.Working;

            // A null CRS gives Length.Invalid instead of throwing.
            return geo2DCrs?.Inverse(start, end).Range ?? Length.Invalid;
        }

        public static Geographic2D MoveBy(this Geographic2D start, Length trueRange, Angle azimuth)
        {
            // Unlike DistanceTo, only a code of 0 picks the working CRS directly; every other code
            // is searched in Geographic2DSystems.
            var geo2DCrs = start.CrsCode != 0 
                ? Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.Geog2DCrsCode == start.CrsCode) 
                : Geodesy.Instance.Working;

            // Direct moves from start by trueRange along azimuth; with no matching CRS the result
            // is Geographic2D.Invalid.
            return geo2DCrs?.Direct(start, trueRange, azimuth) ?? Geographic2D.Invalid;
        }

        public static Geographic2D Midpoint(this Geographic2D start, Geographic2D end)
        {
            var geo2DCrs = start.CrsCode != 0
                ? Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.Geog2DCrsCode == start.CrsCode) 
                : Geodesy.Instance.Working;

            if (geo2DCrs is null)
            {
                return Geographic2D.Invalid;
            }

            // Half the inverse range is taken along the initial bearing from start, so a 10 km
            // line gives the point 5 km from start on that bearing.
            var rangeBearing = geo2DCrs.Inverse(start, end);
            var halfRange = rangeBearing.Range.Divide(2);

            // MoveBy repeats the CRS lookup with the same rule on start's CrsCode, so it resolves
            // to the same CRS as above.
            return start.MoveBy(halfRange, rangeBearing.Bearing);
        }

        /// <summary>
        /// Pairs a position with its station value for the stationed GetPointsOnLine overloads;
        /// both are set only by the constructor and cannot change afterwards.
        /// </summary>
        public class Geographic2DStation
        {
            public Geographic2DStation(Geographic2D geographic2D, Length station)
            {
                Geographic2D = geographic2D;
                Station = station;
            }

            public Geographic2D Geographic2D { get; }

            public Length Station { get; }
        }
    }
}
