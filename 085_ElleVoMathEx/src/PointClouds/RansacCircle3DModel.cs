/*
 * Fits a circle in 3D from three sampled cloud points for a RANSAC search. The constructor wires
 * this class's degeneracy test and fit, plus the base class's distance and visibility filters,
 * into a Ransac<Circle3D>. Degenerate flags near-collinear triples, and FitToModel computes the
 * circumcenter, radius and plane normal of a triple. An optional fixed radius or fixed normal
 * replaces the computed value in every fitted circle.
 */
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.MathEx.PointClouds
{
    public class RansacCircle3DModel : RansacModel<Circle3D>
    {
        /// <summary>
        /// When set, every fitted circle uses this radius in place of the circumradius of its three
        /// points; the center still comes from the points.
        /// </summary>
        private readonly double? fixedRadius;
        private readonly Vector<double> fixedNormal;

        public RansacCircle3DModel(SpatialPointCloud cloud, double threshold, double probability, PointsToFit pointToFit, int numberOfTrials, double? fixedRadius = null, Vector<double> fixedNormal = null, Vector<double> observationPoint = null) : base(cloud, pointToFit, numberOfTrials)
        {
            this.fixedRadius = fixedRadius;
            this.fixedNormal = fixedNormal;

            // The 3 matches the three indices that Degenerate and FitToModel each read. The
            // handlers are bound to this instance, so they read this model's cloud and fixed
            // values.
            Ransac = new Ransac<Circle3D>(3, threshold, probability)
            {
                FitFunction = FitToModel,
                DegenerateSetDetetion = Degenerate,
                GetInliers = Distance,
                GetNonOccludedPoints = VisiblePoints,
                ObservationPoint = observationPoint
            };
        }

        /// <summary>
        /// Returns true when the three points are nearly collinear or coincide, meaning the cross
        /// product of the two edge vectors from the first point is shorter than 1e-6. Example:
        /// (0,0,0), (1,0,0), (2,0,0) give a zero cross product, so the triple is degenerate;
        /// (0,0,0), (1,0,0), (0,1,0) give length 1 and pass.
        /// </summary>
        protected override bool Degenerate(int[] indices)
        {
            Vector<double> p0 = cloud.Coordinates[indices[0]];
            Vector<double> p2 = cloud.Coordinates[indices[1]];
            Vector<double> p1 = cloud.Coordinates[indices[2]];

            Vector<double> delta1 = p2 - p0;
            p1 -= p0;

            if (delta1.Cross(p1).L2Norm() >= 1e-6)
                return false;
            return true;
        }

        protected override Circle3D FitToModel(int[] indices)
        {
            Circle3D c3d = new Circle3D();
            var Coefficients = c3d.CoeficientsVector;

            Vector<double> p1 = cloud.Coordinates[indices[0]];
            Vector<double> p2 = cloud.Coordinates[indices[1]];
            Vector<double> p3 = cloud.Coordinates[indices[2]];

            Vector<double> v00 = p1 - p2;
            Vector<double> v11 = p1 - p3;
            Vector<double> v22 = p2 - p1;
            Vector<double> v33 = p2 - p3;
            Vector<double> v44 = p3 - p1;
            Vector<double> v55 = p3 - p2;

            Vector<double> v123 = v00.Cross(v33);
            
            // a, b and c are barycentric weights of the circumcenter, each divided by s =
            // 2|(p1-p2)×(p2-p3)|². Example: p1=(1,0,0), p2=(0,1,0), p3=(-1,0,0) give cross (0,0,2)
            // and s=8, so a=2·2/8=0.5, b=0 and c=2·2/8=0.5, and the center is (0,0,0).
            double s = 2 * v123.SquaredNorm();
            double a = v33.SquaredNorm() * v00.DotProduct(v11) / s;
            double b = v11.SquaredNorm() * v22.DotProduct(v33) / s;
            double c = v00.SquaredNorm() * v44.DotProduct(v55) / s;
            
            Vector<double> center = a * p1 + b * p2 + c * p3;
            Vector<double> r = center - p1;
            // In that example the radius is 1 and the normal is (0,0,1); the normal's sign follows
            // the order of the three points.
            double radius = fixedRadius ?? r.L2Norm();
            Vector<double> normal = fixedNormal ?? v123.Normalized();
            c3d.SetCoefficients(center, radius, normal);
            c3d.DefiningPoints = new[] { p1, p2, p3 };
            return c3d;
        }
    }
}
