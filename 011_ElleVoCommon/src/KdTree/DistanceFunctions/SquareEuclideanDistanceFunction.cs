using System;

namespace ElleVo.Common.KdTree.DistanceFunctions
{
    /// <summary>
    /// Squared Euclidean distance: the default metric of <see cref="KdTree{T}"/>. It orders points
    /// as the Euclidean distance does, without taking a square root for every comparison.
    /// </summary>
    public class SquareEuclideanDistanceFunction : IDistanceFunction
    {
        public double Distance(double[] point1, double[] point2)
        {
            double sum = 0;
            for (int i = 0; i < point1.Length; i++)
            {
                double d = point1[i] - point2[i];
                sum += d * d;
            }
            return sum;
        }

        public double DistanceToRectangle(double[] point, double[] minimum, double[] maximum)
        {
            double sum = 0;
            for (int i = 0; i < point.Length; i++)
            {
                double d = 0;
                if (point[i] < minimum[i])
                    d = minimum[i] - point[i];
                else if (point[i] > maximum[i])
                    d = point[i] - maximum[i];
                sum += d * d;
            }
            return sum;
        }
    }
}
