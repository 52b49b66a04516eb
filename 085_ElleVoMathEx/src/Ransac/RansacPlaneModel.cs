/*
 * Adapts the generic Ransac search to two shapes: a cylinder fitted from six sampled points and a
 * plane through three. Each constructor builds a Ransac wired to its own fit and degeneracy
 * callbacks, with the base class's Distance as the inlier test. Sampled indices are resolved
 * through the cloud's Coordinates.
 */
using ElleVo.MathEx.Geometry;
using ElleVo.MathEx.PointClouds;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.MathEx.Ransac
{
    public class RansacSingleCylinder : RansacModel<SingleCylinderFit>
    {
        public RansacSingleCylinder(SpatialPointCloud cloud, double threshold, double probability, PointsToFit pointToFit, int numberOfTrials) :
            base(cloud, pointToFit, numberOfTrials)
        {
            // Six points per sample; threshold bounds the inlier distance and probability sets the
            // confidence used for the trial estimate.
            Ransac = new Ransac<SingleCylinderFit>(6, threshold, probability)
            {
                FitFunction = FitToModel,
                DegenerateSetDetetion = Degenerate,
                GetInliers = Distance
            };
        }

        /// <summary>
        /// Rejects a sample only by its first three points, when the cross product of their two
        /// edge vectors has norm at most 1e-7; the other three points are not checked.
        /// </summary>
        protected override bool Degenerate(int[] indices)
        {
            Vector<double> i1 = cloud.Coordinates[indices[0]];
            Vector<double> i2 = cloud.Coordinates[indices[1]];
            Vector<double> i3 = cloud.Coordinates[indices[2]];

            Vector<double> v1 = i2 - i1;
            Vector<double> v2 = i3 - i1;

            if (Extensions.Cross(v1, v2).L2Norm() > 1e-7)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the sampled coordinates in sample order and lets SingleCylinderFit solve from
        /// them; the solved fit becomes the candidate model.
        /// </summary>
        protected override SingleCylinderFit FitToModel(int[] indices)
        {
            List<Vector<double>> list = new List<Vector<double>>();
            for (int i = 0; i < indices.Length; i++)
            {
                list.Add(cloud.Coordinates[indices[i]]);
            }

            SingleCylinderFit fit = new SingleCylinderFit(list);
            fit.Solve();

            return fit;
        }
    }

    public class RansacPlaneModel : RansacModel<Plane>
    {
        public RansacPlaneModel(SpatialPointCloud cloud, double threshold, double probability, int numberOfTrials, PointsToFit pointToFit) :
            base(cloud, pointToFit, numberOfTrials)
        {
            // Three points per sample, the fewest that fix a plane.
            Ransac = new Ransac<Plane>(3, threshold, probability)
            {
                FitFunction = FitToModel,
                DegenerateSetDetetion = Degenerate,
                GetInliers = Distance
            };
        }

        protected override bool Degenerate(int[] indices)
        {
            Vector<double> i1 = cloud.Coordinates[indices[0]];
            Vector<double> i2 = cloud.Coordinates[indices[1]];
            Vector<double> i3 = cloud.Coordinates[indices[2]];

            Vector<double> v1 = i2 - i1;
            Vector<double> v2 = i3 - i1;

            // Near-zero cross product means the three points are collinear and span no unique
            // plane; for example, (0,0,0), (1,0,0) and (2,0,0) give a zero vector and are
            // rejected.
            if (Extensions.Cross(v1, v2).L2Norm() < 1e-7)
            {
                return true;
            }

            return false;
        }

        protected override Plane FitToModel(int[] indices)
        {
            // Uses the first three sampled indices, matching the sample size of 3 set above.
            Vector<double> v1 = cloud.Coordinates[indices[0]];
            Vector<double> v2 = cloud.Coordinates[indices[1]];
            Vector<double> v3 = cloud.Coordinates[indices[2]];
            return Extensions.FitPlane(new List<Vector<double>>() { v1, v2, v3 });
        }
    }
}
