/*
 * Densifies a chain of nodes along rhumb lines or geodesics on the working ellipsoid, and projects
 * a point onto such a line to get its along-line distance and signed offset. The two line builders
 * are lazy iterators. Each yields a fresh-Guid copy of every input node and, between consecutive
 * nodes, new nodes at whole multiples of the spacing measured from the earlier node. The two
 * solvers start from a guessed along-line length and take Newton steps until the geodesic from the
 * test point meets the line at a right angle.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.Routes
{
    public static class RhumbLine
    {
        public static IEnumerable<Node> CreateRhumbLine(IEnumerable<Node> nodes, Length maxNodeSpacing)
        {
            // Flattening is computed as 1/inverse flattening; the final true argument selects the
            // exact rhumb formulation in GeographicLib.
            var rhumb = new GeographicLib.Rhumb(Geodetics.Geodesy.Instance.Working.Ellipsoid.SemiMajorAxis.Metres,
                                    1.0 / (Geodetics.Geodesy.Instance.Working.Ellipsoid.InverseFlattening), true);

            // Runs on first enumeration, so an empty input makes First throw at that point.
            var prevNode = nodes.First();

            yield return Node.UniqueNewCopy(Guid.NewGuid(), prevNode);


            foreach (var node in nodes.Skip(1))
            {
                //send line between prev node and new node
                //generated at spacing of maxNodeSpacing

                //use the rhumb method to get positions between A and B.
                var rhumbResult = rhumb.Inverse(prevNode.Geographic2D.Lat.DecimalDegrees, prevNode.Geographic2D.Lon.DecimalDegrees,
                                            node.Geographic2D.Lat.DecimalDegrees, node.Geographic2D.Lon.DecimalDegrees, GeographicLib.GeodesicFlags.All);



                // A rhumb line keeps a constant azimuth, so one line started at the earlier node
                // covers every intermediate point on the leg.
                var rhumbLine = rhumb.Line(prevNode.Geographic2D.Lat.DecimalDegrees, prevNode.Geographic2D.Lon.DecimalDegrees, rhumbResult.Azimuth);

                var startSta = maxNodeSpacing;


                // Example: a 250 m leg with 100 m spacing adds points at 100 m and 200 m, named
                // A+100 and A+200 after the earlier node A. A 200 m leg also adds a point at 200
                // m, on the same spot as the endpoint copy yielded next.
                while (startSta.Metres <= rhumbResult.Distance)
                {
                    var pos = rhumbLine.Position(startSta.Metres, GeographicLib.GeodesicFlags.All);

                    yield return new Node
                    {
                        Geographic2D = new Geographic2D(pos.Latitude, pos.Longitude, Geodetics.Geodesy.Instance.Working.Geog2DCrsCode),
                        Name = $"{prevNode.Name}+{startSta.Metres:0.###}"
                    };
                    startSta += maxNodeSpacing;
                }

                prevNode = node;
                yield return Node.UniqueNewCopy(Guid.NewGuid(), prevNode);
            }
        }


        public static IEnumerable<Node> CreateGeodesicLine(IEnumerable<Node> nodes, Length maxNodeSpacing)
        {
            var geodesic = new GeographicLib.Geodesic(Geodetics.Geodesy.Instance.Working.Ellipsoid.SemiMajorAxis.Metres,
                        1.0 / (Geodetics.Geodesy.Instance.Working.Ellipsoid.InverseFlattening));

            var prevNode = nodes.First();

            yield return Node.UniqueNewCopy(Guid.NewGuid(), prevNode);


            foreach (var node in nodes.Skip(1))
            {
                //send line between prev node and new node
                //generated at spacing of maxNodeSpacing
                var geodesicResult = geodesic.Inverse(prevNode.Geographic2D.Lat.DecimalDegrees, prevNode.Geographic2D.Lon.DecimalDegrees,
                                            node.Geographic2D.Lat.DecimalDegrees, node.Geographic2D.Lon.DecimalDegrees, GeographicLib.GeodesicFlags.All);

                // Unlike a rhumb line, the geodesic is fixed by its start azimuth Azimuth1, and
                // the line object follows its changing heading.
                var geodesicLine = geodesic.Line(prevNode.Geographic2D.Lat.DecimalDegrees, prevNode.Geographic2D.Lon.DecimalDegrees, geodesicResult.Azimuth1, GeographicLib.GeodesicFlags.All);


                var startSta = maxNodeSpacing;

                while (startSta.Metres <= geodesicResult.Distance)
                {
                    var pos = geodesicLine.Position(startSta.Metres, GeographicLib.GeodesicFlags.All);

                    yield return new Node
                    {
                        Geographic2D = new Geographic2D(pos.Latitude, pos.Longitude, Geodetics.Geodesy.Instance.Working.Geog2DCrsCode),
                        Name = $"{prevNode.Name}+{startSta.Metres:0.###}"
                    };
                    startSta += maxNodeSpacing;
                }

                prevNode = node;
                yield return Node.UniqueNewCopy(Guid.NewGuid(), prevNode);
            }
        }



        /// <summary>
        /// Finds the foot of the perpendicular from testGeographic2D onto the rhumb line through
        /// rhumbOrigin at rhumbAzi, starting the search at rhumbLength metres along it. The outputs
        /// are that along-line distance and the geodesic distance to the foot, signed by side.
        /// </summary>
        public static void SolveRhumbLine(Geographic2D rhumbOrigin, Angle rhumbAzi, Geographic2D testGeographic2D, Length rhumbLength, out Length alongLine, out Length offline)
        {
            var semimajor = Geodesy.Instance.Working.Ellipsoid.SemiMajorAxis.Metres;
            var flattening = 1 / Geodesy.Instance.Working.Ellipsoid.InverseFlattening;

            var geodesic = new GeographicLib.Geodesic(semimajor, flattening);
            var rhumb = new GeographicLib.Rhumb(semimajor, flattening, true);
            var ellip = new GeographicLib.Ellipsoid(semimajor, flattening);


            var rhumbLine = rhumb.Line(rhumbOrigin.Lat.DecimalDegrees, rhumbOrigin.Lon.DecimalDegrees, rhumbAzi.DecimalDegrees);

            var trialRhumbLength = rhumbLength.Metres;
            var windingAngle = rhumbAzi.DecimalDegrees;
            var runningOffline = 0.0;

            for (int i = 0; i < 10; i++)
            {
                var testRhumbLat = Double.NaN;
                var testRhumbLon = Double.NaN;

                rhumbLine.Position(trialRhumbLength, out testRhumbLat, out testRhumbLon);

                // Gives the geodesic distance from the test point to the trial point, the arrival
                // azimuth there, the reduced length, and the geodesic scale M21 in geodDel; the
                // Newton step below uses all of these.
                geodesic.Inverse(testGeographic2D.Lat.DecimalDegrees, testGeographic2D.Lon.DecimalDegrees, testRhumbLat, testRhumbLon, out runningOffline,
                    out var test_rhumb_azi,
                    out var test_geodesic_azi, out var reducedLength, out var geodSc, out var geodDel);

                // phi is the arrival azimuth minus the line azimuth, wrapped to ±180° and
                // converted to radians. cos(phi) is zero when the geodesic meets the line at 90°,
                // which is the root sought.
                var phi = GeographicLib.MathEx.AngDiff(windingAngle, test_geodesic_azi) * Math.PI / 180.0;
                var cosphi = Math.Cos(phi);

                //note we use the original rhumb azimuth this time around because that is the object being solved.
                var axialB = -Math.Sin(phi) * (-Math.Sin(phi) * geodDel / reducedLength + Math.Tan(testRhumbLat * Math.PI / 180) * Math.Sin(rhumbAzi.DecimalDegrees * Math.PI / 180) / ellip.TransverseCurvatureRadius(testRhumbLat));
                // Newton step on cos(phi): axialB acts as its rate of change with along-line
                // distance, so the trial length moves by -cos(phi)/axialB.
                var deltaLength = -cosphi / axialB;
                // The offline distance is made negative when phi is positive, so the offset
                // carries a sign for the side of the line.
                if (phi > 0)
                {
                    runningOffline *= -1;
                }
                // Stops once the step is under 1 mm; otherwise at most 10 iterations run, and the
                // last trial length is returned.
                if (Math.Abs(deltaLength) < 0.001)
                {
                    break;
                }

                trialRhumbLength += deltaLength;
            }

            alongLine = Length.FromMetres(trialRhumbLength);
            offline = Length.FromMetres(runningOffline);
        }



        /// <summary>
        /// Uses the same iteration as SolveRhumbLine, but on a geodesic from geodesicOrigin. phi is
        /// compared against the fixed start azimuth, and rhumbLength is again only the first trial
        /// length.
        /// </summary>
        public static void SolveGeodesic(Geographic2D geodesicOrigin, Angle geodesicAzimuth, Geographic2D testGeographic2D, Length rhumbLength, out Length alongLine, out Length offline )
        {
            var semimajor = Geodesy.Instance.Working.Ellipsoid.SemiMajorAxis.Metres;
            var flattening = 1 / Geodesy.Instance.Working.Ellipsoid.InverseFlattening;

            var geodesic = new GeographicLib.Geodesic(semimajor, flattening);
            var ellip = new GeographicLib.Ellipsoid(semimajor, flattening);
            var geodesicLine = geodesic.Line(geodesicOrigin.Lat.DecimalDegrees, geodesicOrigin.Lon.DecimalDegrees,
            geodesicAzimuth.DecimalDegrees, GeographicLib.GeodesicFlags.All);

            var trialRhumbLength = rhumbLength.Metres;
            var windingAngle = geodesicAzimuth.DecimalDegrees;
            var runningOffline = 0.0;

            for (int i = 0; i < 10; i++)
            {
                var testRhumbLat = Double.NaN;
                var testRhumbLon = Double.NaN;

                geodesicLine.Position(trialRhumbLength, out testRhumbLat, out testRhumbLon);

                geodesic.Inverse(testGeographic2D.Lat.DecimalDegrees, testGeographic2D.Lon.DecimalDegrees, testRhumbLat, testRhumbLon, out runningOffline,
                    out var testRhumbAzi1, 
                    out var testRhumbAzi2, out var reducedLength, out var geodSc, out var geodDel);

                var phi = GeographicLib.MathEx.AngDiff(windingAngle, testRhumbAzi2) * Math.PI / 180.0;
                var cosphi = Math.Cos(phi);

                var axialB = -Math.Sin(phi) * (-Math.Sin(phi) * geodDel / reducedLength + Math.Tan(testRhumbLat* Math.PI / 180) * Math.Sin(geodesicAzimuth.DecimalDegrees * Math.PI /180 ) / ellip.TransverseCurvatureRadius(testRhumbLat));
                var deltaLength = -cosphi / axialB;
                if (phi > 0)
                {
                    runningOffline *= -1;
                }
                if (Math.Abs(deltaLength) < 0.001)
                {
                    break;
                }

                trialRhumbLength += deltaLength;
            }

            alongLine = Length.FromMetres(trialRhumbLength);
            offline = Length.FromMetres(runningOffline);
        }
    }
}
