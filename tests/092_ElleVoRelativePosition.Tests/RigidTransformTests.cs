using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.RelativePosition.Models;
using MathNet.Numerics.LinearAlgebra;
using Xunit;

namespace ElleVo.RelativePosition.Tests
{
    // The transform between two frames that the rigid transform calculations fit from reference
    // points seen in both. The calculations themselves take positions through Geodesy.Instance
    // (the geodetic database), which the tests don't set up.
    public class RigidTransformTests
    {
        private static Vector<double> V(params double[] values) => Vector<double>.Build.Dense(values);

        // Frame b is frame a turned 30° about Z and shifted by (100, -50, 2).
        private static Vector<double> Move(Vector<double> a)
        {
            var r = 30 * Math.PI / 180;
            return V(Math.Cos(r) * a[0] - Math.Sin(r) * a[1] + 100, Math.Sin(r) * a[0] + Math.Cos(r) * a[1] - 50, a[2] + 2);
        }

        [Fact]
        public void ThreeOrMorePointPairsRecoverTheRotationAndShift()
        {
            var a = new List<Vector<double>> { V(0, 0, 0), V(10, 0, 1), V(0, 20, -1), V(5, 5, 3) };
            var b = a.Select(Move).ToList();

            RigidTransformAlgorithm.Algo(a, b, out var r, out var t);

            var probe = V(7, -3, 4);
            var moved = r * probe + t;
            Assert.True((moved - Move(probe)).L2Norm() < 1e-9, moved.ToString());
        }

        [Fact]
        public void TwoPointPairsUseThePlanarSolutionAndUnequalListsAreRefused()
        {
            var a = new List<Vector<double>> { V(0, 0, 0), V(10, 0, 0) };
            var b = a.Select(Move).ToList();

            RigidTransformAlgorithm.Algo(a, b, out var r, out var t);

            var probe = V(3, 4, 0);
            Assert.True(((r * probe + t) - Move(probe)).SubVector(0, 2).L2Norm() < 1e-9);

            Assert.Throws<ArgumentException>(() => RigidTransformAlgorithm.Algo(a, b.Take(1).ToList(), out r, out t));
        }

        // Three points span a plane, so the SVD may give a reflection that must be turned back
        // into a rotation.
        [Fact]
        public void ThreeShiftedPointsGiveTheShiftWithoutRotation()
        {
            var a = new List<Vector<double>> { V(1, 0, 0), V(0, 1, 0), V(0, 0, 1) };
            var b = a.Select(p => p + V(10, -5, 2)).ToList();

            RigidTransformAlgorithm.Algo(a, b, out var r, out var t);

            for (var i = 0; i < a.Count; i++)
                Assert.True((r * a[i] + t - b[i]).L2Norm() < 1e-9);
        }
    }
}
