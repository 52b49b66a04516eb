/*
 * Answers geoid values from scattered points stored in a k-d tree. Inside the model's bounds it
 * uses inverse-distance weighting of the four nearest points; outside them it returns NaN.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.KdTree;

namespace ElleVo.Geodetics.Geoid
{
    public class SparseGeoidModel : GeoidModelBase
    {
        public SparseGeoidModel(double xMin, double xMax, double yMin, double yMax,
                                double noDataValue, KdTree<double> kdTree) : base(xMin, xMax, yMin, yMax, noDataValue)
        {
            _kdTree = kdTree;
        }

        public override double GetValue(double x, double y)
        {
            if (y < YMin || y > YMax || x < XMin || x > XMax)
            {
                return double.NaN;
            }

            return IdwInterpolation(x, y, 4);
        }

        private double IdwInterpolation(double x, double y, int numNeighbors = 4)
        {
            using (NearestNeighbour<double> nearestNeighbour = _kdTree.NearestNeighbors(new double[] { x, y }, numNeighbors))
            {
                double weightedSum = 0;
                double weightTotal = 0;

                while (nearestNeighbour.MoveNext())
                {
                    if (IsValidValue(nearestNeighbour.Current))
                    {
                        // An exact hit returns its value directly, which also avoids dividing by a
                        // zero distance.
                        if (nearestNeighbour.CurrentDistance.EQ(0.0))
                        {
                            return nearestNeighbour.Current;
                        }

                        // Weights are 1/distance; e.g. values 10 at distance 1 and 20 at distance
                        // 2 give (10 + 10) / (1 + 0.5) ≈ 13.33.
                        weightedSum += nearestNeighbour.Current / nearestNeighbour.CurrentDistance;
                        weightTotal += 1 / nearestNeighbour.CurrentDistance;
                    }
                }

                // NaN when no neighbour held a valid value.
                return weightTotal != 0 ? weightedSum / weightTotal : double.NaN;
            }
        }

        private KdTree<double> _kdTree;
    }
}
