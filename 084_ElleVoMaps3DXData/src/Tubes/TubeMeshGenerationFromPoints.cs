/*
 * Builds the vertex rings of a tube around a polyline. A 12-point circle scaled to the radius is
 * placed around each path point, in the plane perpendicular to the local direction. The two axes
 * of that plane are carried from point to point through cross products, so neighbouring rings stay
 * aligned. FindAnyPerpendicular supplies an axis when a cross product degenerates. No triangles
 * are built here.
 */
using HelixToolkit.Wpf.SharpDX;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Media3D;
using static System.Math;
using DoubleCoordinates = System.ValueTuple<double, double, double>;

namespace ElleVo.Maps3DX.Data.Tubes
{
    public static class TubeMeshGenerationFromPoints
    {
        /// <summary>
        /// StaticTubeToModelsGenerator indexes rings with a literal 12, so changing this count
        /// means changing it there too.
        /// </summary>
        public const int NumberOfCirclePoints = 12;

        /// <summary>
        /// Positions per ring in the output of CreateTubeMeshPoints; ring i starts at i times this.
        /// </summary>
        public const int VertexCountPerCircle = NumberOfCirclePoints;

        public static Vector3Collection CreateTubeMeshPoints(IList<Point3D> path, double diameter)
        {
            var meshPoints = new Vector3Collection();
            var radius = diameter / 2.0;
            var circlePoints = MeshBuilder.GetCircle(NumberOfCirclePoints, true);
            var circlePointsCollection = new System.Windows.Media.PointCollection();
            for (int j = 0; j < NumberOfCirclePoints; j++)
            {
                circlePointsCollection.Add(new System.Windows.Point(circlePoints[j].X * radius, circlePoints[j].Y * radius));
            }

            var pathPointCount = path.Count;
            var circlePointsCount = circlePointsCollection.Count;
            // Fewer than two path points returns an empty collection.
            if (pathPointCount >= 2 && circlePointsCount >= 2)
            {
                // The first axis comes from crossing the first segment with the X axis, with a
                // fallback when the segment is parallel to X.
                Vector3D directionVector = path[1] - path[0];
                Vector3D firstPerpendicular = new Vector3D(1, 0, 0);
                var lastADPerpendicular = Vector3D.CrossProduct(directionVector, firstPerpendicular);
                if (lastADPerpendicular.Length < 0.000001)
                {
                    lastADPerpendicular = FindAnyPerpendicular(directionVector);
                }
                lastADPerpendicular.Normalize();
                firstPerpendicular.Normalize();
                for (int i = 0; i < pathPointCount; i++)
                {
                    // Central difference: interior points use their two neighbours, and the ends
                    // use their single segment.
                    var previousIndex = i > 0 ? i - 1 : i;
                    var nextIndex = i + 1 < pathPointCount ? i + 1 : i;
                    directionVector = path[nextIndex] - path[previousIndex];
                    // Both new axes come from the previous ring's axis. After normalizing they are
                    // unit length and perpendicular to the direction and to each other.
                    firstPerpendicular = Vector3D.CrossProduct(lastADPerpendicular, directionVector);
                    lastADPerpendicular = Vector3D.CrossProduct(directionVector, firstPerpendicular);
                    if (lastADPerpendicular.Length < 0.000001)
                    {
                        lastADPerpendicular = FindAnyPerpendicular(directionVector);
                    }
                    lastADPerpendicular.Normalize();
                    firstPerpendicular.Normalize();
                    for (int j = 0; j < circlePointsCount; j++)
                    {
                        var z = circlePointsCollection[j].X;
                        var y = circlePointsCollection[j].Y;
                        // The circle's 2D X runs along firstPerpendicular and its Y along
                        // lastADPerpendicular, giving a ring of radius diameter / 2 around
                        // path[i].
                        var offset = z * firstPerpendicular + y * lastADPerpendicular;
                        Point3D centrePoint = path[i] + offset;
                        meshPoints.Add(centrePoint.ToVector3());
                    }
                }
            }
            return meshPoints;
        }

        /// <summary>
        /// Crosses with the Y axis, or with the X axis when the input is nearly parallel to Y; for
        /// (1, 0, 0) this gives (0, 0, -1). The result is not normalized; callers do that.
        /// </summary>
        private static Vector3D FindAnyPerpendicular(Vector3D vector)
        {
            vector.Normalize();

            Vector3D arbitraryVector = Vector3D.CrossProduct(new Vector3D(0, 1, 0), vector);

            if (arbitraryVector.LengthSquared < 0.001)
            {
                arbitraryVector = Vector3D.CrossProduct(new Vector3D(1, 0, 0), vector);
            }
            return arbitraryVector;
        }
    }
}
