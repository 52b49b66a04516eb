/*
 * Ramer-Douglas-Peucker polyline simplification in which each point has its own tolerance, and a
 * negative tolerance forces a split at that point and keeps it. SimplifyReturnIncludedIndexes
 * marks the kept points in a BitArray through the recursive SimplifyHelper. Simplify then copies
 * the marked points out in their original order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;
using static System.Math;
using DoubleCoordinates = System.ValueTuple<double, double, double>;

namespace ElleVo.Maps3DX.Data.Tubes
{
    public static class TubeOptimizedRamerDouglasPeuckerPolylineSimplification
    {
        public static IList<Point3D> Simplify(IList<Point3D> pointList, IList<double> maxErrorForEachPoint)
        {
            var includeThisPointList = SimplifyReturnIncludedIndexes(pointList, maxErrorForEachPoint);
            var points = new List<Point3D>();
            for (int i = 0; i < pointList.Count; i++)
            {
                if (includeThisPointList[i])
                {
                    points.Add(pointList[i]);
                }
            }
            return points;
        }

        /// <summary>
        /// Zero or one point is returned as all kept; otherwise both ends end up marked.
        /// maxErrorForEachPoint needs an entry for every point index.
        /// </summary>
        public static BitArray SimplifyReturnIncludedIndexes(IList<Point3D> pointList, IList<double> maxErrorForEachPoint)
        {
            if (pointList.Count < 2)
            {
                return new BitArray(pointList.Select(_ => true).ToArray());
            }
            var includedPoints = new BitArray(pointList.Count);
            SimplifyHelper(pointList, maxErrorForEachPoint, includedPoints, 0, pointList.Count - 1);
            return includedPoints;
        }

        private static void SimplifyHelper(IList<Point3D> pointList, IList<double> maxErrorForEachPoint, BitArray includedPoints, int startIndex, int endIndex)
        {
            if (startIndex > endIndex)
            {
                return;
            }
            double maxDistance = 0;
            int farthestPointIndex = -1;
            var startp = pointList[startIndex];
            var endSubstartVector = pointList[endIndex] - startp;
            var endSubstartVectorLengthSquared = endSubstartVector.LengthSquared;
            // The scan stops at the first interior point with a negative tolerance, which becomes
            // the split because 0 exceeds its tolerance.
            for (int i = startIndex + 1; i < endIndex; i++)
            {
                var maxErrorPoint = maxErrorForEachPoint[i];
                if (maxErrorPoint < 0)
                {
                    farthestPointIndex = i;
                    maxDistance = 0;
                    break;
                }
                var pointAtIndex = pointList[i];
                var pointAtIndexSubStartp = pointAtIndex - startp;
                // Projects onto the infinite line through both ends, so the distance is measured
                // to that line, not to the segment. When both ends coincide, it is measured to that point.
                var distancePointOn23Line = endSubstartVectorLengthSquared == 0 ? startp : startp + ((pointAtIndexSubStartp.X * endSubstartVector.X +
                    pointAtIndexSubStartp.Y * endSubstartVector.Y +
                    pointAtIndexSubStartp.Z * endSubstartVector.Z)
                    / endSubstartVectorLengthSquared * endSubstartVector);
                var distance = pointAtIndex.DistanceTo(distancePointOn23Line);

                if (distance > maxDistance)
                {
                    farthestPointIndex = i;
                    maxDistance = distance;
                }
            }

            // Only the farthest point's own tolerance is checked. For (0,0,0), (1,0.5,0), (2,0,0)
            // the middle point lies 0.5 from the line, so it is kept at tolerance 0.1 and dropped
            // at 1. With no interior point, or none at positive distance, only the two ends are
            // kept. The split point is shared by both halves.
            if (farthestPointIndex >= 0 && maxDistance > maxErrorForEachPoint[farthestPointIndex])
            {
                SimplifyHelper(pointList, maxErrorForEachPoint, includedPoints, startIndex, farthestPointIndex);
                SimplifyHelper(pointList, maxErrorForEachPoint, includedPoints, farthestPointIndex, endIndex);
            }
            else
            {
                includedPoints[startIndex] = true;
                includedPoints[endIndex] = true;
            }
        }
    }

}
