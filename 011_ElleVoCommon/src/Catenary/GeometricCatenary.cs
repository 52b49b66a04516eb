/*
 * Fits a catenary of a given length between two supports at different elevations and samples it as
 * points, optionally letting the line rest on the ground. Create solves for the vertex depth below
 * the lower support by bisection and derives the shape parameter and the horizontal offset of the
 * vertex. It then builds points whose X is the station from the start and whose Y is the absolute
 * elevation. The two CreateAnchored methods call Create repeatedly: one cuts the line where it
 * first drops below a flat ground level, and the other bisects the length lying on an interpolated
 * profile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;

namespace ElleVo.Common.Catenary
{
    public class GeometricCatenary
    {
        private const double MaxErr = 0.0000000001;
        private const int MaxIt = 100;
        /// <summary>
        /// k, u and x1 define y = cosh(u·(x − x1))/u + k, with x measured from the lower support. u
        /// is the inverse of the catenary parameter, and x1 is the horizontal offset of the vertex.
        /// </summary>
        private double k;
        private double u;
        private double x1;
        public double StartElevation { get; private set; }
        public double EndElevation { get; private set; }
        public double ElevationAtMinimum { get; private set; }
        public double StationAtMinimum { get; private set; }
        public double DistanceFromMinimumToLowestPole => x1;
        public double LengthOfLine { get; private set; }
        public double HorizontalDistance { get; private set; }
        public double WeightPerUnitLength { get; private set; }
        public double TensionHorizontal { get; private set; }
        public List<Point> RelativePoints { get; private set; }
        public Point? TouchDownPoint { get; private set; }

        private double CalcY(double x)
        {
            // At x = x1 this gives 1/u + k, which Create sets to the elevation of the lower
            // support minus the vertex depth.
            return 1 / u * Math.Cosh(u * x - u * x1) + k;
        }

        public static GeometricCatenary Create(double startElevation, double endElevation, double horizontalDistance,
            double lengthOfCurve, double weightPerUnitLength, double segmentLength)
        {
            var elevationDifference = Math.Abs(endElevation - startElevation);
            var a = Solve_H(elevationDifference, horizontalDistance, lengthOfCurve);
            // Solve_H returns a negative depth when the vertex lies outside the span, so only its
            // size is kept here. Calc_L1 finds the sign again.
            a = Math.Abs(a);
            var l1 = Calc_L1(elevationDifference, a, horizontalDistance, lengthOfCurve);
            var u = Calc_u(a, l1);
            // n is the station of the vertex measured from the lower support toward the higher
            // one. It is negative when the vertex lies beyond the lower support.
            var n = Calc_x1(u, l1);

            var startSide = startElevation < endElevation ? startElevation : endElevation;
            var y = startSide - a;

            //vertex coordinates
            var elevationAtMinimum = startElevation < endElevation
                ? startElevation - a
                : endElevation - a;
            // When the end support is lower, n counts back from the end, so the vertex lies at
            // station D − n.
            var stationAtMinimum = startElevation < endElevation ? n : horizontalDistance - n;
            // When the vertex lies outside the span, the lowest point on the line is the lower
            // support itself.
            if (n < 0)
            {
                elevationAtMinimum = Math.Min(startElevation, endElevation);
                stationAtMinimum = startElevation < endElevation ? 0 : horizontalDistance;
            }


            var data = new GeometricCatenary
            {
                StartElevation = startElevation,
                EndElevation = endElevation,
                ElevationAtMinimum = elevationAtMinimum,
                StationAtMinimum = stationAtMinimum,
                HorizontalDistance = horizontalDistance,
                LengthOfLine = lengthOfCurve,
                WeightPerUnitLength = weightPerUnitLength,
                u = u,
                TensionHorizontal = weightPerUnitLength / u,
                x1 = n,
                k = y - 1 / u
            };

            // A segment length larger than the span gives zero segments, so at least one segment
            // is used.
            var numSegments =
                Math.Max(1, (int)(horizontalDistance / segmentLength));

            var segmentLength2 = horizontalDistance / numSegments;


            var shapeRightFacing = endElevation > startElevation;
            var relativePoints = new List<Point>(numSegments + 1);
            // Points always run from station 0 to the full span. When the end support is lower, x
            // is measured from the end and mirrored, so i = numSegments gives station 0.
            if (shapeRightFacing)
            {
                for (var i = 0; i <= numSegments; i++)
                {
                    var x = i * segmentLength2;
                    relativePoints.Add(new Point(x, data.CalcY(x)));
                }
            }
            else
            {
                for (var i = numSegments; i >= 0; i--)
                {
                    var x = i * segmentLength2;
                    var pt = new Point(horizontalDistance - x, data.CalcY(x));
                    relativePoints.Add(pt);
                }
            }

            data.RelativePoints = relativePoints;
            return data;
        }

        /// <summary>
        ///     Calculate the true catenary (without seabed interaction) and then limit the touchdown point
        ///     to the seabed
        /// </summary>
        /// <param name="startElevation">Starting elevation</param>
        /// <param name="endElevation">End elevation</param>
        /// <param name="horizontalDistance">Horizontal distance between start and end</param>
        /// <param name="lengthOfLine">length of line from start to end</param>
        /// <param name="weightPerUnitLength">Weight/length of the line</param>
        /// <param name="segmentLength">length of geometry segments</param>
        /// <param name="groundElevation">Elevation of true ground</param>
        /// <returns></returns>
        public static GeometricCatenary CreateAnchored(double startElevation, double endElevation,
            double horizontalDistance, double lengthOfLine, double weightPerUnitLength, double segmentLength,
            double groundElevation)
        {
            var naturalCatenary = Create(startElevation, endElevation, horizontalDistance, lengthOfLine,
                weightPerUnitLength, segmentLength);

            // RelativePoints hold absolute elevations, so the first point below groundElevation
            // marks where the line would enter the ground.
            var minPoint =
                naturalCatenary.RelativePoints.FirstOrDefault(i => i.Y < groundElevation);
            if (minPoint != default)
            {
                var horizontalDistanceFromFairleadToTouchdown = minPoint.X;
                var lengthOnGround = horizontalDistance - minPoint.X;

                // The line beyond that station is treated as lying flat, so its horizontal length
                // is taken off the line length. A new catenary is then fitted from the start down
                // to ground level at that station.
                var catenary =
                    Create(startElevation, groundElevation,
                        horizontalDistanceFromFairleadToTouchdown, lengthOfLine - lengthOnGround, weightPerUnitLength, segmentLength);
                return catenary;
            }

            return naturalCatenary;
        }

        private static double CalcGroundElevation(IReadOnlyList<Point> groundProfile, double x)
        {
             // The profile must be sorted by X. A negative result is treated as the complement of
             // the insertion index.
             var idx = groundProfile.BinarySearchReadonly(x, (value,pt) =>
            {
                return value.CompareTo(pt.X);
            });
            if (idx >= 0)
            {
                return groundProfile[idx].Y;
            }

            idx = ~idx;
            if (idx == 0)
            {
                return groundProfile[0].Y;
            }

            if (idx == groundProfile.Count)
            {
                return groundProfile[groundProfile.Count - 1].Y;
            }

                //not exact match; assume "straight line" between terrain points
            var y0 = groundProfile[idx - 1].Y;
            var y1 = groundProfile[idx].Y;

            var x0 = groundProfile[idx - 1].X;
            var x1 = groundProfile[idx].X;
            var xMid = x - x0;
            // For neighbours at X = 0 and X = 10, a station of x = 4 interpolates with a fraction
            // of 0.4.
            var yMid = MathHelpers.Lerp(y0, y1, xMid / (x1 - x0));
            var testElevation = yMid;
            return testElevation;
        }

        private static double Distance(Point pt1, Point pt2)
        {
            var a = pt2 - pt1;
            return a.Length;
        }

        private static double SumProfileDistance(IList<Point> points)
        {
            var sum = 0.0;
            for (var i = 1; i < points.Count; i++)
            {
                sum += Distance(points[i - 1], points[i]);
            }

            return sum;
        }

        private static double CalcTerrainDistance(IReadOnlyList<Point> groundProfile, double start,
            double end)
        {
            var pointsTerrain = new List<Point>();
            var startElevation = CalcGroundElevation(groundProfile, start);
            pointsTerrain.Add(new Point(start, startElevation));
            // Only profile points strictly between start and end are kept, so the two interpolated
            // end points are not counted twice. TakeWhile relies on the X order.
            pointsTerrain.AddRange(groundProfile
                .Where(t => t.X > start)
                .TakeWhile(t => t.X < end));
            var endElevation = CalcGroundElevation(groundProfile, end);
            pointsTerrain.Add(new Point(end, endElevation));

            var terrainDistance = SumProfileDistance(pointsTerrain);
            return terrainDistance;
        }


        private static double CatenaryElevationAboveSeabed(GeometricCatenary catenary,
            IReadOnlyList<Point> groundProfile, double profileOffset)
        {
            var groundElevationAtMin =
                CalcGroundElevation(groundProfile, catenary.StationAtMinimum + profileOffset);
            // The result is positive when the vertex is above the ground and negative when it is
            // below; profileOffset maps catenary stations onto profile X.
            var catenaryElevationAtMin = catenary.ElevationAtMinimum - groundElevationAtMin;
            return catenaryElevationAtMin;
        }

        public static GeometricCatenary CreateAnchored(double startElevation, double endElevation,
            double horizontalDistance, double lengthOfLine, double weightPerUnitLength,
            double segmentLength,
            IReadOnlyList<Point> groundProfile, double profileOffset)
        {
            // Bisects the horizontal length g of line resting on the ground. Each try hangs a
            // catenary from the start down to ground level at station D − g, using a line length
            // of L − g, so the grounded part is taken as flat.
            var min = 0.0;
            var max = horizontalDistance;

            GeometricCatenary geometricCatenary;
            double testDistance;
            double testEndElevation;
            double testHorizontalDistance = 0;
            var itNum = 0;
           
            double coordX;
            double coordY;
            double testLineLength;
            do
            {
                testDistance = horizontalDistance - testHorizontalDistance;

                testEndElevation = CalcGroundElevation(groundProfile, testDistance + profileOffset);
                testLineLength = lengthOfLine - testHorizontalDistance;
                geometricCatenary =
                    Create(startElevation, testEndElevation, testDistance, testLineLength, weightPerUnitLength,
                        segmentLength);

                // When x1 is near zero, the vertex sits on the lower support, here the touchdown.
                // The line then meets the ground with zero slope and the search stops.
                if (Math.Abs(geometricCatenary.x1) <= 0.000001)
                {
                    break;
                }

                // A positive x1 puts the vertex inside the hanging span, so the line has slack to
                // lay down. Raising min makes the next tried grounded length larger.
                if (geometricCatenary.DistanceFromMinimumToLowestPole > 0)
                {
                    min = testHorizontalDistance;
                }
                else
                {
                    max = testHorizontalDistance;
                }

                // The loop runs at most 31 times, and the last catenary tried is kept even if no
                // try met the stop test.
                testHorizontalDistance = TestValue(min, max);
            } while (itNum++ < 30);

            var touchDownPoint = new Point(testDistance, testEndElevation);
            geometricCatenary.TouchDownPoint = touchDownPoint;
            // Ground points are sampled with profileOffset, like the touchdown search above.
            for (coordX = testDistance + segmentLength; coordX < horizontalDistance; coordX += segmentLength)
            {
                coordY = CalcGroundElevation(groundProfile, coordX + profileOffset);
                geometricCatenary.RelativePoints.Add(new Point(coordX, coordY));
            }

            geometricCatenary.RelativePoints.Add(new Point(horizontalDistance,
                CalcGroundElevation(groundProfile, horizontalDistance + profileOffset)));

            return geometricCatenary;
        }

        private static double TestValue(double upper, double lower)
        {
            return (upper + lower) / 2;
        }

        /// <summary>
        /// Horizontal span for a height difference a, vertex depth h and line length L. sgn selects
        /// the vertex inside (+1) or outside (−1) the span. A level span (a = 0) takes the limit
        /// of the formula, with the vertex mid-span.
        /// </summary>
        public static double Calc_D(double a, double L, double h, double sgn)
        {
            if (a == 0)
                return (L * L - 4 * h * h) / (2 * h) * Hyperbolic.ATanH(2 * h / L);
            var x = 2 * sgn * Math.Sqrt(h * (a + h) * (L * L - a * a));
            return ((a + 2 * h) * (L * L - a * a) - L * x) / (a * a) *
                   Hyperbolic.ATanH(a * a / (L * (a + 2 * h) - x));
        }

        public static double Solve_H(double a, double d, double L)
        {
            var loops = 1;
            // fn compares d with the span that Calc_D gives at zero depth, where the vertex sits
            // on the lower support. A longer span makes the line taut with the vertex outside, so
            // fn = −1. For a level span the left side is ∞·0 = NaN, the comparison is false, and
            // fn = 1.
            var fn = (L * L - a * a) / (2 * a) * Math.Log((L + a) / (L - a)) < d ? -1 : 1;
            var min = 0.0;
            var max = (L - a) * 0.5;
            while (max - min > MaxErr && (loops = loops + 1) < MaxIt)
            {
                var test = TestValue(max, min);
                var shouldBeD = Calc_D(a, L, test, fn);
                // Multiplying both sides by fn reverses the comparison on the outside branch, so
                // one update rule serves both branches.
                if (shouldBeD * fn < d * fn)
                {
                    max = test;
                }
                else
                {
                    min = test;
                }
            }

            return fn * TestValue(max, min);
        }

        public static double Solve_L(double a, double h, double d)
        {
            var loops = 1;
            // The line length lies between the chord √(d² + a²) and 2h + d + a. This search uses
            // only the branch with the vertex inside the span.
            var min = Math.Sqrt(d * d + a * a);
            var max = 2 * h + d + a;
            while (max - min > MaxErr && (loops = loops + 1) < MaxIt)
            {
                var test = TestValue(max, min);
                var shouldBeD = Calc_D(a, test, h, 1);
                if (shouldBeD > d)
                {
                    max = test;
                }
                else
                {
                    min = test;
                }
            }

            return TestValue(max, min);
        }

        /// <summary>
        /// Curve length from the vertex to the lower end. It is negative when the vertex lies
        /// outside the span, and half the line on a level span (a = 0).
        /// </summary>
        public static double Calc_L1(double a, double h, double d, double L)
        {
            if (a == 0)
                return L / 2;
            var n = (L * L - a * a) / (2 * a) * Math.Log((L + a) / (L - a)) < d ? -1 : 1;
            // The branch n is chosen exactly as fn is in Solve_H, and h is the vertex depth below
            // the lower support.
            var sqrt = Math.Sqrt(h * (a + h) * (L * L - a * a));

            var L0 = -(h * L - n * sqrt) / a;
            return L0;
        }

        public static double Calc_L2(double a, double h, double d, double L1)
        {
            return a / Math.Tanh(h * d / (L1 * L1 - h * h));
        }

        public static double Calc_u(double h, double L1)
        {
            // With cosh(u·x) = 1 + u·h and sinh(u·x) = u·L1, the identity cosh² − sinh² = 1 gives
            // u = 2h/(L1² − h²).
            return 2 * h / (L1 * L1 - h * h);
        }

        public static double Calc_x1(double u, double L1)
        {
            // The arc length from the vertex is sinh(u·x)/u, so the horizontal offset is
            // asinh(u·L1)/u and has the same sign as L1.
            return Hyperbolic.ASinH(u * L1) / u;
        }
    }
}
