using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.MathEx.Geometry;
using ElleVo.MathEx.PointClouds;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace ElleVo.MathEx.Tests
{
    public class GeometryTests
    {
        private static Vector<double> V(params double[] v) => Vector<double>.Build.Dense(v);

        private static Polygon Rect(double x0, double y0, double x1, double y1)
            => new Polygon(new List<Vector<double>> { V(x0, y0), V(x1, y0), V(x1, y1), V(x0, y1) });

        // The +x ray from (-0.5, 5) leaves the diamond through its vertex (1, 5), which must count once.
        [Fact]
        public void RayCasting_RayThroughAVertex_CountsItOnce()
        {
            var diamond = new List<Vector<double>> { V(0, 4), V(1, 5), V(0, 6), V(-1, 5) };

            Assert.True(Algorithms.IsPointInPolygonRayCasting(diamond, -0.5, 5));
        }

        // Two rectangles crossing as a plus sign: no vertex of either lies inside the other.
        [Fact]
        public void Overlap_EdgesCrossWithoutVertexInside_IsTrue()
        {
            Assert.True(Rect(-3, -1, 3, 1).Overlap(Rect(-1, -3, 1, 3)));
        }

        // Points on a cylinder of radius 2 about the axis through c along n; k rings of 30 degrees.
        private static List<Vector<double>> Cylinder(Vector<double> c, Vector<double> n, int k)
        {
            var u = n.Cross(V(0, 0, 1)).Normalize(2);
            var w = n.Cross(u);
            return (from h in Enumerable.Range(-5, 11)
                    from j in Enumerable.Range(0, k)
                    let t = j * Math.PI / 6
                    select c + h * n + 2 * (Math.Cos(t) * u + Math.Sin(t) * w)).ToList();
        }

        // A tilted axis takes the general branch, a nearly vertical one the branch for x near 0.
        [Theory]
        [InlineData(0.6, 0.48)]
        [InlineData(0.002, 0.0)]
        public void CylinderInitialEstimate_GivesTheAxis(double nx, double ny)
        {
            var n = V(nx, ny, Math.Sqrt(1 - nx * nx - ny * ny));

            new CylinderFit().InitialEstimate(Cylinder(V(0, 0, 0), n, 12), out var ax, out var ay, out var az, out _, out _, out _, out _);

            Assert.Equal(1.0, Math.Abs(ax * n[0] + ay * n[1] + az * n[2]), 6);
        }

        // Only half of each ring is sampled, so the centroid lies off the axis.
        [Fact]
        public void CylinderFit_HalfCylinderOffTheOrigin_GivesItsAxisAndRadius()
        {
            var n = V(0.6, 0.48, 0.64);

            var fit = new CylinderFit().Solve(Cylinder(V(1, 2, 3), n, 7));

            Assert.Equal(2.0, fit.Radius, 6);
            Assert.Equal(1.0, Math.Abs(fit.XDirection * n[0] + fit.YDirection * n[1] + fit.ZDirection * n[2]), 6);
            var offset = fit.Center - V(1, 2, 3);
            Assert.Equal(0.0, (offset - (offset * n) * n).L2Norm(), 6);
        }

        private sealed class CircleProbe : RansacCircle3DModel
        {
            public CircleProbe(SpatialPointCloud cloud) : base(cloud, 0.1, 0.99, PointsToFit.Used, 10) { }

            public bool IsDegenerate(params int[] indices) => Degenerate(indices);
        }

        [Fact]
        public void CircleSample_CollinearIsDegenerate_TriangleIsNot()
        {
            var points = new List<Vector<double>> { V(0, 0, 0), V(1, 0, 0), V(-1, 0, 0), V(1, 1, 0) };
            var probe = new CircleProbe(new SpatialPointCloud(points, null, Enumerable.Range(0, 4).ToList()));

            Assert.True(probe.IsDegenerate(0, 1, 2));
            Assert.False(probe.IsDegenerate(0, 1, 3));
        }

        // Three points only shifted. Three points span a plane, so the SVD may give a reflection.
        [Fact]
        public void RigidTransform_ShiftedPoints_GivesTheShiftWithoutRotation()
        {
            var a = new List<Vector<double>> { V(1, 0, 0), V(0, 1, 0), V(0, 0, 1) };
            var b = a.Select(p => p + V(10, -5, 2)).ToList();

            RigidTransformAlgorithm.Algo(a, b, out var r, out var t);

            for (var i = 0; i < a.Count; i++)
                Assert.Equal(0.0, (r * a[i] + t - b[i]).L2Norm(), 9);
        }
    }
}
