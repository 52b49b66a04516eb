using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Media.Media3D;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;
using ElleVo.MathEx;
using MathNet.Numerics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;
using MathNet.Numerics.LinearAlgebra.Double.Solvers;
using Vector = System.Windows.Vector;

namespace ElleVo.MathEx.Geometry
{
    public static partial class Algorithms
    {
        static readonly MatrixBuilder<double> Matrix = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build;
        static readonly VectorBuilder<double> Vector = MathNet.Numerics.LinearAlgebra.Vector<double>.Build;

        private const double Epsilon = .000000001;

        public static Point3D RayPlaneIntersection(Point3D p, Vector3D v, Plane plane)
        {

            // Normalized so t is a distance along the ray. A direction parallel to the plane
            // divides by zero, and t may be negative, giving a point behind p.
            v.Normalize();

            var t = -(Vector3D.DotProduct(p.ToVector3D(), plane.AxisZ) + plane.PlaneEquation.D) /
                    Vector3D.DotProduct(v, plane.AxisZ);
            return p + t * v;
        }

        public static bool RayCylinderIntersection(Point3D p, Vector3D v, Point3D pa, Vector3D va,
            double r, out Point3D point1, out Point3D point2)
        {
            v.Normalize();
            va.Normalize();

            var m = p - pa;

            var p1 = v - Vector3D.DotProduct(v, va) * va;
            var A = p1.Multiply(p1);
            var B = 2 * Vector3D.DotProduct(v - Vector3D.DotProduct(v, va) * va,
                m - (Vector3D.DotProduct(m, va) * va));
            var p3 = m - (Vector3D.DotProduct(m, va) * va);
            var C = p3.Multiply(p3) - (r * r);

            // The roots of A t^2 + B t + C = 0 for the perpendicular distance to the axis being r.
            // A miss gives a negative discriminant, so the roots and points become NaN, which
            // IsValid is expected to reject.
            var a = ((Math.Sqrt((B * B) - (4 * A * C)) + B) * -1) / (2 * A);
            var b = (Math.Sqrt((B * B) - (4 * A * C)) - B) / (2 * A);

            point1 = p + (a * v);
            point2 = p + (b * v);

            return point1.IsValid() || point2.IsValid();
        }

        public static bool RayCylinderIntersection(Point3D p, Vector3D v, Point3D p1, Point3D p2,
            double r, out Point3D point1, out Point3D point2)
        {

            // the axis of the cylinder will be from p1 to p2
            var va = p2 - p1;
            va.Normalize();
            var pa = p1;

            v.Normalize();

            var m = p - pa;
            var normalizedDot = v - (Vector3D.DotProduct(v, va) * va);
            var A = normalizedDot.Multiply(normalizedDot);
            var B = 2 * Vector3D.DotProduct(v - (Vector3D.DotProduct(v, va) * va),
                m - (Vector3D.DotProduct(m, va) * va));
            var p3AsVec = m - (Vector3D.DotProduct(m, va) * va);
            var C = p3AsVec.Multiply(p3AsVec) - (r * r);

            var a = ((Math.Sqrt((B * B) - (4 * A * C)) + B) * -1) / (2 * A);
            var b = (Math.Sqrt((B * B) - (4 * A * C)) - B) / (2 * A);

            point1 = p + (a * v);
            point2 = p + (b * v);

            // see if points are outside the oriented cylinder

            if (Vector3D.DotProduct(va, point1 - p1) < 0 || Vector3D.DotProduct(va, point1 - p2) > 0)
            {
                point1 = Point3DEx.Invalid;
            }

            if (Vector3D.DotProduct(va, point2 - p1) < 0 || Vector3D.DotProduct(va, point2 - p2) > 0)
            {
                point2 = Point3DEx.Invalid;
            }

            return point1.IsValid() || point2.IsValid();
        }

        public static Point? RayRayIntersection(Point ao, Vector ad, Point bo, Vector bd)
        {
            // lines can be represented as a + bx  and  c + dx
            // a is the initial position vector and b is the direction vector
            double a = bo.X - ao.X;
            double e = bo.Y - ao.Y;
            // The 2D cross product of the directions; parallel rays make it zero, so ua and ub
            // become infinite or NaN and null is returned.
            double f = bd.X * ad.Y - bd.Y * ad.X;

            double ua = (e * bd.X - a * bd.Y) / f;
            double ub = (e * ad.X - a * ad.Y) / f;

            // Strict inequality, so an intersection at either origin is not reported.
            if (ua > 0 && ub > 0)
            {
                return ao + ad * ua;
            }

            return null;
        }

        public static Point3D? RayPlaneIntersection(
            Point3D lineStart,
            Point3D lineEnd,
            Point3D planeCenter,
            Vector3D planeNormal)
        {

            var lineDirection = lineEnd - lineStart;
            var dotProduct = Vector3D.DotProduct(planeNormal, lineDirection);

            // If the dot product is close to zero, the line is parallel to the plane and there's no intersection
            if (Math.Abs(dotProduct) > Epsilon)
            {
                var lineToPlane = lineStart - planeCenter;
                var distance = -Vector3D.DotProduct(planeNormal, lineToPlane) / dotProduct;
                return lineStart + lineDirection * distance;
            }

            // No intersection found
            return default;
        }

        public static Point3D? LinePlaneIntersection(
            Point3D lineStart,
            Point3D lineEnd,
            Point3D planeCenter,
            Vector3D planeNormal)
        {

            var lineDirection = lineEnd - lineStart;
            var dotProduct = Vector3D.DotProduct(planeNormal, lineDirection);

            // If the dot product is close to zero, the line is parallel to the plane and there's no intersection
            if (Math.Abs(dotProduct) > Epsilon)
            {
                var lineToPlane = lineStart - planeCenter;
                var distance = -Vector3D.DotProduct(planeNormal, lineToPlane) / dotProduct;

                // only an intersection if it's in the line segment
                if (distance >= 0 && distance <= 1)
                {
                    return lineStart + lineDirection * distance;
                }
                return default;
            }

            // No intersection found
            return default;
        }

        public static Point3D? LineTriangleIntersection(Point3D lineStart,
            Point3D lineEnd, List<Point3D> triangle)
        {

            var p = triangle.First();
            var ab = triangle[1] - triangle[0];
            var ac = triangle[2] - triangle[0];
            var triangleNormal = Vector3D.CrossProduct(ab, ac);

            var intersectionResult = LinePlaneIntersection(
                    lineStart,
                    lineEnd, p, triangleNormal
                );

            if (intersectionResult == null)
            {
                return default;
            }

            var v0 = triangle[0] - triangle[2];
            var v1 = triangle[1] - triangle[2];
            var v2 = intersectionResult.Value - triangle[2];

            // Compute dot products
            var dot00 = Vector3D.DotProduct(v0, v1);
            var dot01 = Vector3D.DotProduct(v0, v2);
            var dot11 = Vector3D.DotProduct(v1, v2);

            // Compute barycentric coordinates
            var denominator = v0.Multiply(v0) * v1.Multiply(v1) - dot00 * dot00;
            var u = (v1.Multiply(v1) * dot01 - dot00 * dot11) / denominator;
            var v = (v0.Multiply(v0) * dot11 - dot00 * dot01) / denominator;
            var w = 1 - u - v;

            // Inclusive bounds, so points on an edge or vertex count as inside.
            if (u >= 0 && v >= 0 && w >= 0)
            {
                // The intersection point is inside the triangle
                return intersectionResult.Value;
            }

            return default;
        }

        /// <summary>
        /// Determines the intersection of a plane with an oriented cylinder
        /// </summary>
        public static Ellipse PlaneCylinderIntersection(Point3D cylinderOrigin, Vector3D cylinderDirection,
            double cylinderRadius, Plane plane)
        {
            cylinderDirection.Normalize();
            var u = Matrix.Dense(3, 1, cylinderDirection.ToArray());
            var p1 = plane.Origin;
            var c1 = cylinderOrigin;
            var sub1 = p1 - c1;
            var v = Matrix.Dense(3, 1, sub1.ToArray());
            var vt = v.Transpose();
            var w = Matrix.Dense(3, 1, plane.AxisZ.ToArray());
            
            
            
            // degenerate case, sections are perpendicular
            if (Math.Abs(Vector3D.CrossProduct(plane.AxisZ, cylinderDirection).LengthSquared) < Epsilon)
            {
                // Returns null only when the axis is parallel to the plane, which the check above
                // already rules out here.
                var pt = RayPlaneIntersection(cylinderOrigin, cylinderOrigin + 1 * cylinderDirection, p1, plane.AxisZ);
                if (pt != null)
                {
                    return new Ellipse(pt.Value, new Plane(p1, plane.AxisZ), cylinderRadius, cylinderRadius);
                }

                return null;
            }

            // Reached when the plane contains the cylinder direction; the cut is then a pair of
            // lines, not an ellipse, so null is returned.
            if (Math.Abs(Vector3D.DotProduct(plane.AxisZ, cylinderDirection)) < Epsilon)
            {
                // shouldn't be possible
                return null;
            }

            // solve for x, y, and z to find a point on the ellipse
            // these are the parameters for solving for the mutually 
            // orthogonal ellipse
            MathNet.Numerics.LinearAlgebra.Double.DiagonalMatrix i = MathNet.Numerics.LinearAlgebra.Double.DiagonalMatrix.CreateIdentity(3);


            // Projects the cylinder axis into the plane; that direction becomes the ellipse major
            // axis. This step must come after the perpendicular check, since a normal parallel to
            // the axis projects to a zero vector and Normalize then yields NaN.
            var projCylToPlane = (i - w * w.Transpose()) * u;
            var vProj1 = new Vector3D(projCylToPlane[0, 0], projCylToPlane[1, 0], projCylToPlane[2, 0]);
            vProj1.Normalize();
            var vProj1m = Matrix.Dense(3, 1, vProj1.ToArray());
            var vProj1mt = vProj1m.Transpose();

            var vProj2 = Vector3D.CrossProduct(plane.AxisZ, vProj1);
            vProj2.Normalize();

            var vProj2m = Matrix.Dense(3, 1, vProj2.ToArray());
            var vProj2mt = vProj2m.Transpose();

            // Projector onto the plane orthogonal to the cylinder axis; a point X is on the
            // surface when |zMat * (X - c1)|^2 = r^2.
            var zMat = i - u * u.Transpose();

            // ellipse parameters
            var x1 = (vProj1mt * zMat * vProj1m)[0, 0];
            var y1 = (vProj2mt * zMat * vProj2m)[0, 0];
            var z1 = (2 * vProj1mt * zMat * v)[0, 0];
            var x2 = (2 * vProj2mt * zMat * v)[0, 0];
            var y2 = (vt * zMat * v - cylinderRadius * cylinderRadius)[0, 0];

            var xOffset = -z1 / (2 * x1);
            var yOffset = -x2 / (2 * y1);

            // Completing the square in both directions leaves x1*(X - xOffset)^2 + y1*(Y -
            // yOffset)^2 = k; this is k / (x1*y1), so the semi-axes come out as sqrt(k/x1) and
            // sqrt(k/y1) below.
            var radiusX = ((z1 * z1) / (4 * x1) + (x2 * x2) / (4 * y1) - y2) / (x1 * y1);
            
            // xRad pairs y1 with radiusX, giving sqrt(k / x1), the half-length along vProj1. With
            // a unit cylinder cut by a plane tilted 60 degrees from its axis normal, x1 = 0.25, so
            // xRad = 2 and yRad = 1.
            var xRad = Math.Sqrt(y1 * radiusX);
            var yRad = Math.Sqrt(x1 * radiusX);

            return new Ellipse(p1 + xOffset * vProj1 + yOffset * vProj2, new Plane(p1, plane.AxisZ),
                xRad, yRad);

        }

        /// <summary>
        /// solves the rotation matrix to get from a to b
        /// </summary>
        private static Matrix<double> GetRotationMatrix(Vector3D a, Vector3D b)
        {
            var cross = Vector3D.CrossProduct(a, b);
            // Parallel or antiparallel vectors; the 1 + dot denominator below would be zero for
            // the antiparallel case.
            if (Math.Abs(cross.Length) < Epsilon )
            {
                return DiagonalMatrix.CreateIdentity(3);
            }
            var dot = Vector3D.DotProduct(a, b);
            var v = new DenseMatrix(3, 3) {[0,1] = -cross.Z, [0,2] = cross.Y, [1, 0] = cross.Z, [1, 2] = -cross.X, [2, 0] = -cross.Y, [2, 1] = cross.X};
            // Rodrigues form R = I + [k] + [k]^2 / (1 + a.b) for unit a and b. Antiparallel inputs
            // also have a zero cross product and return identity, not a half turn.
            var id = DiagonalMatrix.CreateIdentity(3) + v + (v * v * (1.0 / (1.0 + dot)));
            return id;
        }

        public static IList<Point3D> SolvePointsOfTangencyForPointOutside(Ellipse ellipse, Point3D point)
        {
            // project this in to the plane so we can do this stupid thing in 2D
            List<Point3D> pointsOfTangency = new List<Point3D>();
            var convCenter = new Vector3D(ellipse.Center.X, ellipse.Center.Y, ellipse.Center.Z);
            // The three chained rotations map the ellipse plane's axes onto the world axes so that
            // the ellipse lies in z = 0 centred at the origin. The transpose is used as the
            // inverse, which holds because each factor is a rotation.
            var rot1 = GetRotationMatrix(ellipse.Plane.AxisX, Vector3DEx.AxisZ);

            // find the matrix that can get from the normal of the surface to the z normal
            var planeAxisY = rot1 * Vector.Dense(new[] { ellipse.Plane.AxisY.X, ellipse.Plane.AxisY.Y, ellipse.Plane.AxisY.Z });
            var rot2 =
                GetRotationMatrix(new Vector3D(planeAxisY[0], planeAxisY[1], planeAxisY[2]), Vector3DEx.AxisY);
            var axisZrot =
                rot2 * rot1 * Vector.Dense(new[] { ellipse.Plane.AxisZ.X, ellipse.Plane.AxisZ.Y, ellipse.Plane.AxisZ.Z });
            var rotation =
                GetRotationMatrix(new Vector3D(axisZrot[0], axisZrot[1], axisZrot[2]), Vector3DEx.AxisZ) * rot2 *
                rot1;

            var rotationInvert = rotation.Transpose();

            // we also need to grab the point and convert it to the new space. we 
            // will then reverse the transformation after we get the points of tangency
            var pointSub = point - convCenter;
            var rotatedPoint = rotation * Vector.Dense(new[] { pointSub.X, pointSub.Y, pointSub.Z });

            // Only x and y of the rotated point are passed, so a point off the ellipse plane is
            // projected onto it first.
            var solutions = SolvePointsOfTangencyForPointOutside(rotatedPoint[0], rotatedPoint[1], ellipse.RadiusX, ellipse.RadiusY);
            foreach (var linePoint in solutions)
            {
                if (!linePoint.IsValid())
                {
                    continue;
                }

                // Solutions are in the ellipse's 2D frame; z = 0 keeps them on the plane before
                // rotating back and translating by the centre.
                var cvx = Vector.Dense(new[] { linePoint.X, linePoint.Y, 0 });
                var backMatrix = rotationInvert * cvx;
                var back = new Point3D(backMatrix[0] + convCenter.X, backMatrix[1] + convCenter.Y,
                    backMatrix[2] + convCenter.Z);
                pointsOfTangency.Add(back);
            }

            return pointsOfTangency;
        }

        public static IList<Point3D> PlaneEllipseIntersection(Ellipse ellipse, Point3D planeCenter, Vector3D planeNormal)
        {
            var plane = new Plane(planeCenter, planeNormal);
            return PlaneEllipseInterSection(ellipse, plane);
        }

        public static double DistanceBetweenTwoPointsAlongEllipse(Ellipse ellipse,
            Point3D point1, Point3D point2)
        {
            var convCenter = new Vector3D(ellipse.Center.X, ellipse.Center.Y, ellipse.Center.Z);
            var rot1 = GetRotationMatrix(ellipse.Plane.AxisX, Vector3DEx.AxisZ);

            // find the matrix that can get from the normal of the surface to the z normal
            var planeAxisY = rot1 * Vector.Dense(new[] { ellipse.Plane.AxisY.X, ellipse.Plane.AxisY.Y, ellipse.Plane.AxisY.Z });
            var rot2 =
                GetRotationMatrix(new Vector3D(planeAxisY[0], planeAxisY[1], planeAxisY[2]), Vector3DEx.AxisY);
            var axisZrot =
                rot2 * rot1 * Vector.Dense(new[] { ellipse.Plane.AxisZ.X, ellipse.Plane.AxisZ.Y, ellipse.Plane.AxisZ.Z });
            var rotation =
                GetRotationMatrix(new Vector3D(axisZrot[0], axisZrot[1], axisZrot[2]), Vector3DEx.AxisZ) * rot2 *
                rot1;

            var point1Sub = point1 - convCenter;
            var point2Sub = point2 - convCenter;
            var rotatedPoint1 = rotation * Vector.Dense(new[] { point1Sub.X, point1Sub.Y, point1Sub.Z });
            var rotatedPoint2 = rotation * Vector.Dense(new[] { point2Sub.X, point2Sub.Y, point2Sub.Z });

            return DistanceAlongEllipse(ellipse.RadiusX, ellipse.RadiusY, rotatedPoint1[0],
                rotatedPoint1[1],
                rotatedPoint2[0],
                rotatedPoint2[1]);

        }

        private static double Sq(double x)
        {
            return x * x;
        }

        private static double Sqrt(double x)
        {
            return Math.Sqrt(x);
        }

        private static double sin(double x)
        {
            return Math.Sin(x);
        }

        private static double cos(double x)
        {
            return Math.Cos(x);
        }

        public static List<Point3D> PointsAlongEllipse(Ellipse ellipse, Point3D point1, Point3D point2,
            double stepSize)
        {

            var points = new List<Point3D>();

            var convCenter = new Vector3D(ellipse.Center.X, ellipse.Center.Y, ellipse.Center.Z);
            var rot1 = GetRotationMatrix(ellipse.Plane.AxisX, Vector3DEx.AxisZ);

            // find the matrix that can get from the normal of the surface to the z normal
            var planeAxisY = rot1 * Vector.Dense(new[] { ellipse.Plane.AxisY.X, ellipse.Plane.AxisY.Y, ellipse.Plane.AxisY.Z });
            var rot2 =
                GetRotationMatrix(new Vector3D(planeAxisY[0], planeAxisY[1], planeAxisY[2]), Vector3DEx.AxisY);
            var axisZrot =
                rot2 * rot1 * Vector.Dense(new[] { ellipse.Plane.AxisZ.X, ellipse.Plane.AxisZ.Y, ellipse.Plane.AxisZ.Z });
            var rotation =
                GetRotationMatrix(new Vector3D(axisZrot[0], axisZrot[1], axisZrot[2]), Vector3DEx.AxisZ) * rot2 *
                rot1;

            var rotationInvert = rotation.Transpose();
            var point1Sub = point1 - convCenter;
            var point2Sub = point2 - convCenter;
            var rotatedPoint1 = rotation * Vector.Dense(new[] { point1Sub.X, point1Sub.Y, point1Sub.Z });
            var rotatedPoint2 = rotation * Vector.Dense(new[] { point2Sub.X, point2Sub.Y, point2Sub.Z });

            var rx = ellipse.RadiusX;
            var ry = ellipse.RadiusY;

            var lowerX = rotatedPoint2[0] < rotatedPoint1[0] ? rotatedPoint2[0] : rotatedPoint1[0];
            var upperX = rotatedPoint2[0] < rotatedPoint1[0] ? rotatedPoint1[0] : rotatedPoint2[0];

            // Steps x by stepSize from the smaller x to the larger; stepSize must be positive or
            // the loop never ends. The upper end is included only when the span is a whole number
            // of steps.
            for (var x = lowerX; x <= upperX; x += stepSize)
            {
                // All samples take the half of the ellipse that point1 is on, so the arc never
                // crosses the x axis.
                var sign = rotatedPoint1[1] < 0 ? -1 : 1;
                var y = EllipseY(rx, ry, x) * sign;
                var ptVector = Vector.Dense(new[] { x, y, 0 });
                var result = rotationInvert * ptVector;
                var point = new Point3D(result[0] + convCenter.X, result[1] + convCenter.Y,
                    result[2] + convCenter.Z);
                points.Add(point);
            }

            return points;
        }
        static double EllipseY(double a, double b, double x)
        {
            // For |x| > a the root is of a negative number and gives NaN.
            return Math.Abs(b) * Sqrt(1 - Sq(x) / Sq(a));
        }

        static double DistanceAlongEllipse(double a, double b, double x0, double y0, double x1, double y1)
        {
            static double f(double x, double a, double b)
            {
                return Sqrt(Sq(a) * Sq(sin(x)) + Sq(b) * Sq(cos(x)));
            }


            var t1 = Math.Atan2(a * y0, b * x0);
            var t2 = Math.Atan2(a * y1, b * x1);


            // Gauss-Legendre over [t1, t2] with 5 points; the integrand is the speed of (a cos t,
            // b sin t)... written as sqrt(a^2 sin^2 + b^2 cos^2). Swapping t1 and t2 flips the
            // sign of the result.
            var distance = Integrate.OnClosedInterval(e => f(e, a, b), t1, t2, 5);
            return distance;
        }


        static bool HandleVerticalLine(double slope, double x, double a, out Point? tangentPoint)
        {
            if (double.IsInfinity(slope))
            {
                // A vertical tangent touches at (+a, 0) when the point's x is a, else at (-a, 0).
                if (Math.Abs(x - a) < Epsilon)
                {
                    tangentPoint = new Point(a, 0);
                    return true;
                }
                else
                {
                    tangentPoint = new Point(-a, 0);
                    return true;
                }
            }

            tangentPoint = default;
            return false;
        }

        static bool HandleHorizontalLine(double slope, double y, double b, out Point? tangentPoint)
        {
            // A NaN slope is handled as a horizontal line too.
            if (double.IsNaN(slope) || Math.Abs(slope) < Epsilon) // Horizontal line
            {
                if (Math.Abs(y - b) < Epsilon)
                {
                    tangentPoint = new Point(0, b);
                    return true;
                }
                else
                {
                    tangentPoint = new Point(0, -b);
                    return true;
                }
            }

            tangentPoint = default;
            return false;
        }

        static bool HandleLine(double m, double x, double y, double a, double b, out Point? tangentPoint)
        {
            var yInt = y - m * x;
            // Foot of the tangent line y = m*x + yInt on the ellipse: x = -a^2*m*yInt / (a^2*m^2 +
            // b^2). For a = b = 1, m = 0 and yInt = 1 this gives (0, 1).
            var tangentPointX = -(a * a * yInt * m) / (a * a * m * m + b * b);
            var tangentPointY = m * tangentPointX + yInt;
            tangentPoint = new Point(tangentPointX, tangentPointY);
            return true;
        }

        /// <summary>
        /// https://math.stackexchange.com/questions/1156929/point-inside-ellipse-equation
        /// </summary>
        static bool IsPointInsideEllipse(double x, double y, double a, double b)
        {
            var eqResult = ((x * x) / (a * a)) + ((y * y) / (b * b));
            return eqResult < 1;
        }

        /// <summary>
        /// Solves for the points of tangency using
        /// https://math.stackexchange.com/questions/3273267/find-the-tangent-points-between-a-line-and-ellipse-in-2d
        /// </summary>
        static IList<Point> SolvePointsOfTangencyForPointOutside(double x, double y, double a, double b)
        {
            List<Point> lessThanTwo = new List<Point>();

            // Inside the ellipse no tangent exists; the two points with the same x on the ellipse
            // are returned instead. yVal is NaN when |x| > a.
            if (IsPointInsideEllipse(x, y, a, b))
            {
                double yVal = b / a * Math.Sqrt(a * a - x * x);
                lessThanTwo.Add(new Point(x, yVal));
                lessThanTwo.Add(new Point(x, -yVal));
                return lessThanTwo;
            }

            // these are the slopes of the lines of tangency
            var testSlopeX1 = (Math.Sqrt(a * a * y * y + b * b * x * x - a * a * b * b) + x * y);
            var testSlopeX2 = -(Math.Sqrt(a * a * y * y + b * b * x * x - a * a * b * b) - x * y);
            var slopeDenom = (x * x - a * a);

            // avoids division by zero
            if (Math.Abs(testSlopeX1) < Epsilon)
            {
                testSlopeX1 = 0;
            }
            if (Math.Abs(testSlopeX2) < Epsilon)
            {
                testSlopeX2 = 0;
            }
            if (Math.Abs(slopeDenom) < Epsilon)
            {
                slopeDenom = 0;
            }
            // convert 
            var slopeX1 = testSlopeX1 == 0 ? 0 : slopeDenom == 0 ? double.PositiveInfinity : testSlopeX1 / slopeDenom;
            var slopeX2 = testSlopeX2 == 0 ? 0 : slopeDenom == 0 ? double.PositiveInfinity : testSlopeX2 / slopeDenom;

            // find points of tangency
            if (HandleVerticalLine(slopeX1, x, a, out var pt2) && pt2.HasValue)
            {
                lessThanTwo.Add(pt2.Value);
            }
            else if (HandleHorizontalLine(slopeX1, y, b, out var pt) && pt.HasValue)
            {
                lessThanTwo.Add(pt.Value);
            }
            else if (HandleLine(slopeX1, x, y, a, b, out var pt1) && pt1.HasValue)
            {
                lessThanTwo.Add(pt1.Value);
            }

            if (HandleVerticalLine(slopeX2, x, a, out var pt5) && pt5.HasValue)
            {
                lessThanTwo.Add(pt5.Value);
            }
            else if (HandleHorizontalLine(slopeX2, y, b, out var pt3) && pt3.HasValue)
            {
                lessThanTwo.Add(pt3.Value);
            }
            else if (HandleLine(slopeX2, x, y, a, b, out var pt4) && pt4.HasValue)
            {
                lessThanTwo.Add(pt4.Value);
            }

            return lessThanTwo;
        }
        internal enum SideOfLine
        {
            Left,
            On,
            Right
        }

        internal static SideOfLine GetSideOfLine(MathNet.Numerics.LinearAlgebra.Vector<double> lineStart, MathNet.Numerics.LinearAlgebra.Vector<double> lineEnd,
            MathNet.Numerics.LinearAlgebra.Vector<double> testPoint)
        {
            // The 2D cross product of (end - start) and (test - start). Positive is reported as
            // Right, and only exact zero counts as On.
            double result = (((lineEnd[0] - lineStart[0]) * (testPoint[1] - lineStart[1]))
                             - ((testPoint[0] - lineStart[0]) * (lineEnd[1] - lineStart[1])));

            if (result > 0)
                return SideOfLine.Right;
            if (result == 0)
                return SideOfLine.On;
            return SideOfLine.Left;
        }

        /// <summary>
        /// Polygon is an array of vertices, which are represented as arrays
        /// with two elements, x and y.
        /// </summary>
        /// <param name="polygon">Array of vertices</param>
        /// <param name="testPoint">2D vector to test for</param>
        public static bool IsPointInPolygon(List<MathNet.Numerics.LinearAlgebra.Vector<double>> polygon, MathNet.Numerics.LinearAlgebra.Vector<double> testPoint)
        {
            var windingNumber = 0;

            // reject 2 side polygons
            if (polygon.Count < 3)
            {
                throw new InvalidOperationException("Invalid polygon: require at least 3 sides");
            }

            // walk our sides
            int i, n = polygon.Count;
            for (i = 0; i < n; i++)
            {
                int vertexIndex1 = i;
                int vertexIndex2 = ((i + 1) < n ? i + 1 : 0);

                // Winding-number test. Upward edges crossing the test y count +1 and downward
                // edges count -1. Half-open y ranges stop a vertex shared by two edges from being
                // counted twice.
                if (polygon[vertexIndex1][1] <= testPoint[1])
                {
                    if (polygon[vertexIndex2][1] > testPoint[1])
                    {
                        if (GetSideOfLine(polygon[vertexIndex1], polygon[vertexIndex2], testPoint) == SideOfLine.Left)
                            windingNumber++;
                    }
                }
                else
                {
                    if (polygon[vertexIndex2][1] <= testPoint[1])
                    {
                        if (GetSideOfLine(polygon[vertexIndex1], polygon[vertexIndex2], testPoint) == SideOfLine.Right)
                            windingNumber--;
                    }
                }
            }
        
            // Any nonzero winding counts as inside, so self-overlapping regions are inside
            // whatever their orientation.
            return windingNumber != 0;
        }

        public static bool IsPointInPolygonRayCasting(List<MathNet.Numerics.LinearAlgebra.Vector<double>> polygon, double testX, double testY)
        {
            // The z of 0 is padding; only the first two components are read.
            return IsPointInPolygonRayCasting(polygon, new DenseVector(new[] { testX, testY, 0 }));
        }
        public static bool IsPointInPolygonRayCasting(List<MathNet.Numerics.LinearAlgebra.Vector<double>> polygon, MathNet.Numerics.LinearAlgebra.Vector<double> testPoint)
        {
            var countIntersections = 0;

            // reject 2 side polygons
            if (polygon.Count < 3)
            {
                throw new InvalidOperationException("Invalid polygon: require at least 3 sides");
            }

            // walk our sides
            var vertices = polygon.Count;
            for (var i = 0; i < vertices; i++)
            {
                var vertexIndex1 = i;
                var vertexIndex2 = ((i + 1) < vertices ? i + 1 : 0);
                if (RayIntersectsSegment(polygon[vertexIndex1], polygon[vertexIndex2], testPoint))
                {
                    countIntersections++;
                }
            }

            // An odd number of crossings of a ray cast in +x means inside.
            return countIntersections.IsOdd();
        }


        public static bool RayIntersectsSegment(MathNet.Numerics.LinearAlgebra.Vector<double> segmentstart, MathNet.Numerics.LinearAlgebra.Vector<double> segmentEnd, MathNet.Numerics.LinearAlgebra.Vector<double> point)
        {
            // port https://rosettacode.org/wiki/Ray-casting_algorithm
            var px = point[0];
            var py = point[1];


            // p is the upper end and q the lower end, so the y range test below works whatever the
            // edge direction.
            var p = segmentstart[1] > segmentEnd[1] ? segmentstart : segmentEnd;
            var q = segmentstart[1] > segmentEnd[1] ? segmentEnd : segmentstart;

            var qx = q[0];
            var qy = q[1];
            var px1 = p[0];
            var py1 = p[1];

            // modify epsilon so y != qy are shares points in the segment 
            if (py == qy || py == py1)
            {
                py += Epsilon;
            }

            if (py < qy || py > py1)
            {
                return false;
            }

            if (px > Math.Max(qx, px1))
            {
                return false;
            }

            if (px < Math.Min(qx, px1))
            {
                return true;
            }

            // Infinity marks a vertical edge, or a point straight above q. blue >= red means the
            // point lies left of the edge, so the +x ray crosses it.
            var red = double.PositiveInfinity;
            if (qx != px1)
            {
                red = (py1 - qy) / (px1 - qx);
            }

            var blue = double.PositiveInfinity;
            if (qx != px)
            {
                blue = (py - qy) / (px - qx);
            }

            if (blue >= red)
            {
                return true;
            }

            return false;
            
        }


        public static List<Polygon> SubdividePolygonIntoRectangles(Polygon outerPolygon,
            Angle direction,
            double height, double width)
        {
            // the idea here is to create a bunch of rectangles to represent 
            // a grouping of polygons to make it easier to do a bonk test.
            // we can then take the bonked rectangles and use them to determine
            // if the polygons belonging to it are bonked or not. I tried using
            // a binary tree approach that would maintain different subdivided sections..
            // but it was wasteful and inefficient.
            // The arbitrary drone polygon for test 15 has ~600,000 subpolygons and this
            // is the quickest way to speed up an approach to check for bonks in a reasonable
            // amount of time
            var polygons = new List<Polygon>();

            // figure out the rotation mangle 
            MathNet.Numerics.LinearAlgebra.Vector<double> outerCentroid = outerPolygon.Centroid();
            // figure out the distance from the centroid to the furthest vertex
            var furthest = outerPolygon.CenterToFurthestVertex();

            // this ensures that the diagonal is covered
            var diagonal = furthest * Math.Sqrt(2);

            var rotationMatrix = Get2DHeadingRotationMatrix(direction);

            // create the inner bounding box
            var halfBox = rotationMatrix.Multiply(new DenseVector(new[]
                {-diagonal - width, -diagonal - height}));

            // find the vector for the rectangle height
            var heightVector = rotationMatrix.Multiply(new DenseVector(new[] { 0, height }));
            var widthVector = rotationMatrix.Multiply(new DenseVector(new[] { width, 0 }));

            // get to the top left of the outer box
            var start = outerCentroid + halfBox;

            var widthVal = diagonal * 2;
            // The two loops count cells along each direction. For widthVal 28.3 and cell size 5,
            // each loop runs 6 times.
            var numIterWidth = (int)Math.Ceiling(widthVal / height);
            var numIterHeight = (int)Math.Ceiling(widthVal / width);
        
            for (var nWidth = 0; nWidth < numIterHeight; nWidth++)
            {
                for (var nHeight = 0; nHeight < numIterWidth; nHeight++)
                {
                    if (nHeight == 4 && nWidth == 5)
                    {
                        Console.Beep();
                    }
                    var polygonThingie =
                        new Polygon(GetRectangle(
                            start + widthVector * nWidth + heightVector * nHeight,
                            direction,
                            width, height));

                    // Only cells overlapping the outer polygon are kept; the cost is about
                    // numIterWidth * numIterHeight overlap tests.
                    if (outerPolygon.Overlap(polygonThingie))
                    {
                        polygons.Add(polygonThingie);
                    }

                }
            }

            return polygons;
        }
        

        public static List<MathNet.Numerics.LinearAlgebra.Vector<double>> GetRectangle(MathNet.Numerics.LinearAlgebra.Vector<double> center, Angle direction,
            double width,
            double height)
        {
            // define a rectangle with the lower left being the center of the rotation
            var starterPoly = GetRectangleAtCenter(direction, width, height);
            var poly = new List<MathNet.Numerics.LinearAlgebra.Vector<double>>();
            foreach (var point in starterPoly)
            {
                poly.Add(point + center);
            }

            return poly;
        }

        public static List<MathNet.Numerics.LinearAlgebra.Vector<double>> GetRectangleAtCenter(Angle direction, double width, double height)
        {
            var poly = new List<MathNet.Numerics.LinearAlgebra.Vector<double>>();
            var rotationMatrix = Get2DHeadingRotationMatrix(direction);
            poly.Add(rotationMatrix.Multiply(Vector.Dense(new[] { -width / 2, -height / 2})));
            poly.Add(rotationMatrix.Multiply(Vector.Dense(new[] { -width / 2, height / 2 })));
            poly.Add(rotationMatrix.Multiply(Vector.Dense(new[] { width / 2, height / 2 })));
            poly.Add(rotationMatrix.Multiply(Vector.Dense(new[] { width / 2, -height / 2 })));
            return poly;
        }

        public static MathNet.Numerics.LinearAlgebra.Double.Matrix Get2DHeadingRotationMatrix(Angle angle)
        {
            // A standard counter-clockwise rotation by the angle in radians.
            var r = angle.Radians;

            return new DenseMatrix(2, 2)
            {
                [0, 0] = Math.Cos(r),
                [0, 1] = -Math.Sin(r),
                [1, 0] = Math.Sin(r),
                [1, 1] = Math.Cos(r)
            };
        }

        public static Pair<double, double> LineSegmentCircleIntersections(double cx, double cy, double radius, double x1, double y1, double x2, double y2)
        {
            var dx = x2 - x1;
            var dy = y2 - y1;
            // Solves |P1 + t(P2 - P1) - C|^2 = r^2 for t; t = 0 is (x1, y1) and t = 1 is (x2, y2).
            var a = dx * dx + dy * dy;
            var b = 2 * (dx * (x1 - cx) + dy * (y1 - cy));
            var c = ((x1 - cx) * (x1 - cx) + (y1 - cy) * (y1 - cy) - (radius) * (radius));
            var det = b * b - 4 * a * c;
            // A near-zero a means a zero-length segment; a negative det means the line misses the
            // circle. Both return null.
            if (a <= 0.0000001 || det < 0)
            {
                return null;
            }
            else if (det == 0)
            {
                var t = -b / (2 * a);
                return new Pair<double, double>(t, t);
            }

            var t1 = (-b - Math.Sqrt(det)) / (2 * a);
            var t2 = (-b + Math.Sqrt(det)) / (2 * a);

            // Both roots on one side of the segment, so the circle does not reach it. A segment
            // fully inside the circle is clamped to (0, 1); a partial overlap clamps the end that
            // falls outside.
            if (t1 <= 0 && t2 <= 0)
            {
                return null;
            }
            else if (t1 >= 1 && t2 >= 1)
            {
                return null;
            }
            else if (t1 <= 0 && t2 >= 1)
            {
                return new Pair<double, double>(0, 1);
            }
            else if (t1 <= 0 && t2 <= 1)
            {
                return new Pair<double, double>(0, t2);
            }
            else if (t2 >= 1 && t1 <= 1)
            {
                return new Pair<double, double>(t1, 1);
            }

            return new Pair<double, double>(t1, t2);
        }
        
    }
}
