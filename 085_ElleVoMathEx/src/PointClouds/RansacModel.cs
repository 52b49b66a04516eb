/*
 * Holds the shared state and distance filters for RANSAC fits of any IManifold type. Derived
 * models supply the degeneracy test and the fit, while Distance and VisiblePoints are handed to
 * the Ransac instance as inlier and visibility filters. Both filters map positions in the incoming
 * index array back to cloud indices. Their results are therefore indices into cloud.Coordinates,
 * kept in input order. A static extension class adds the squared-norm and unit-vector helpers used
 * by the circle fit.
 */
using MathNet.Numerics.LinearAlgebra;
using System;
using System.Collections.Generic;

namespace ElleVo.MathEx.PointClouds
{
    public abstract class RansacModel<T> where T : IManifold
    {
        protected SpatialPointCloud cloud;
        protected PointsToFit pointsToFit;
        protected int numberOfTrials;
        protected int[] inliers;
        protected int usedPoints;

        protected abstract bool Degenerate(int[] indices);
        protected abstract T FitToModel(int[] indices);

        protected RansacModel(SpatialPointCloud cloud, PointsToFit pointToFit, int numberOfTrials)
        {
            Result = default(T);
            this.pointsToFit = pointToFit;
            this.cloud = cloud;
            this.numberOfTrials = numberOfTrials;
        }

        public Ransac<T> Ransac { get; protected set; }

        public int[] Inliers { get { return inliers; } }

        public double[] Distances { get; protected set; }

        public int[] AllIndices { get; protected set; }

        public bool[] UseInComputation { get; protected set; }

        public T Result { get; protected set; }

        protected int[] Distance(T c, double threshold, int[] indices)
        {
            return GetDistancePassingIndices(indices, c, threshold);
        }

        protected int[] VisiblePoints(T c, Vector<double> obsPoint, int[] indices)
        {
            return GetDistancesOnSideIndices(indices, obsPoint, c);
        }

        /// <summary>
        /// Keeps indices whose distance to the manifold is strictly below threshold, so a point
        /// exactly at the threshold is rejected. Empty input yields an empty array.
        /// </summary>
        public int[] GetDistancePassingIndices(int[] indices, T manifold, double threshold)
        {
            var distances = GetDistances(indices, manifold);
            List<int> d = new List<int>();
            for (int i = 0; i < distances.Length; i++)
            {
                if (distances[i] < threshold)
                {
                    d.Add(indices[i]);
                }
            }
            return d.ToArray();
        }

        /// <summary>
        /// The result is aligned by position with indices, not by cloud index, which lets the
        /// filter pick indices[i] for each passing distance.
        /// </summary>
        public double[] GetDistances(int[] indices, T manifold)
        {
            var distances = new double[indices.Length];
            for (int i = 0; i < indices.Length; i++)
            {
                Vector<double> point = cloud.Coordinates[indices[i]];
                distances[i] = manifold.DistanceToModel(point);
            }                
            return distances;
        }

        /// <summary>
        /// Keeps points nearer to the observation point than the manifold's center is, meaning the
        /// points on the observer's side. Example: an observer at the origin and a center at
        /// (0,0,5) give a cutoff of 5, so a point 4.9 away is kept and one 5.1 away is dropped.
        /// </summary>
        public int[] GetDistancesOnSideIndices(int[] indices, Vector<double> observationPoint, T manifold)
        {
            var distances = GetDistancesToPoint(indices, observationPoint);
            var thresholdd = (manifold.Center - observationPoint).L2Norm();
            List<int> d = new List<int>();
            for (int i = 0; i < distances.Length; i++)
            {
                if (distances[i] < thresholdd)
                {
                    d.Add(indices[i]);
                }
            }
            return d.ToArray();
        }

        /// <summary>
        /// Plain Euclidean distances from the observation point, aligned by position with indices.
        /// </summary>
        public double[] GetDistancesToPoint(int[] indices, Vector<double> observationPoint)
        {
            var distances = new double[indices.Length];
            for (int i = 0; i < indices.Length; i++)
            {
                Vector<double> point = cloud.Coordinates[indices[i]];
                distances[i] = (point - observationPoint).L2Norm();
            }
            return distances;
        }
    }

    static class VectorExtensions
    {
        public static double SquaredNorm(this Vector<double> vec)
        {
            return vec.DotProduct(vec);
        }

        /// <summary>
        /// Divides by the Euclidean length, so any nonzero input comes back with length 1 and the
        /// same direction.
        /// </summary>
        public static Vector<double> Normalized(this Vector<double> vec)
        {
            return vec / Math.Sqrt(vec.SquaredNorm());
        }
    }
}
