/*
 * Fits and applies a rigid transform between two geographic systems. RigidTransformState projects
 * each reference point's two positions onto a local Cartesian frame centred on a given origin and
 * passes the source and target vectors to RigidTransformAlgorithm. It then records translation,
 * rotation angles and per-point residuals in RidgidTransformResult and publishes each point's
 * inputs, transformed position and residual through its reference. RigidTransformAlgorithm uses a
 * bearing-difference fit for exactly two points and an SVD fit otherwise. Transform and
 * TransformHeading reuse the same frame, R and t for other positions and angles.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.MathEx;
using ElleVo.Geodetics;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Factorization;
using System;
using System.Collections.Generic;

using ElleVo.Common.Helpers;

namespace ElleVo.RelativePosition.Models
{
    /// <summary>
    /// Report of one fit: translation in metres along the local axes, the angles decomposed from R,
    /// and one entry per reference point in input order.
    /// </summary>
    class RidgidTransformResult
    {
        public RidgidTransformResult()
        {
            ReferencePoints = new List<ReferencePointResult>();
        }
        public IList<ReferencePointResult> ReferencePoints { get; set; }
        public Length TranslationX { get; set; }
        public Length TranslationY { get; set; }
        public Length TranslationZ { get; set; }
        public Angle RotationX { get; set; }
        public Angle RotationY { get; set; }
        public Angle RotationZ { get; set; }
    }

    /// <summary>
    /// Crs1 is the source position, Crs2 the target, Crs1To2 the source after the fitted transform,
    /// and DeltaX/DeltaY the target minus that result on the first two local axes.
    /// </summary>
    class ReferencePointResult
    {
        public string Name { get; set; }
        public DateTime MeasurementTime { get; set; }
        public Geographic2D Crs1 { get; set; }
        public Geographic2D Crs2 { get; set; }
        public Geographic2D Crs1To2 { get; set; }
        public Length DeltaX { get; set; }
        public Length DeltaY { get; set; }
    }

    class RigidTransformState
    {
        public RidgidTransformResult RidgidTransformResult { get; }

        /// <summary>
        /// Items must hold at least two entries; each supplies a Crs1 and Crs2 position, and the
        /// result and published observations follow the order of items.
        /// </summary>
        public RigidTransformState(Geographic2D origin, IReadOnlyList<KeyValuePair<RigidTransformReference, ReferencePointEventArgs>> items)
        {
            if (items.Count < 2)
            {
                throw new ArgumentException("Must have at least two reference points");
            }
            // The origin and every reference position are projected with the same Length.Empty
            // height.
            localCartesian = new LocalCartesian(new Geographic3D(origin, Length.Empty), Geodesy.Instance.Working.Ellipsoid);

            this.RidgidTransformResult = new RidgidTransformResult();
            List<Vector<double>> a = new List<Vector<double>>();
            List<Vector<double>> b = new List<Vector<double>>();

            foreach (var pt in items)
            {
                // a collects source-system points and b target-system points, paired by index.
                a.Add(localCartesian.Forward(new Geographic3D(pt.Value.Crs1, Length.Empty)).ToVector());
                b.Add(localCartesian.Forward(new Geographic3D(pt.Value.Crs2, Length.Empty)).ToVector());
                this.RidgidTransformResult.ReferencePoints.Add(
                    new ReferencePointResult()
                    {
                        Name = pt.Key.Name,
                        MeasurementTime = pt.Value.UtcTime,
                        Crs1 = pt.Value.Crs1,
                        Crs2 = pt.Value.Crs2
                    });
            }

            if (a.Count > 1 && b.Count > 1)
            {
                // R and t map source onto target as b ≈ R·a + t.
                RigidTransformAlgorithm.Algo(a, b, out R, out t);

                this.RidgidTransformResult.TranslationX = Length.FromMetres(t[0]);
                this.RidgidTransformResult.TranslationY = Length.FromMetres(t[1]);
                this.RidgidTransformResult.TranslationZ = Length.FromMetres(t[2]);

                for (int i = 0; i < b.Count; i++)
                {
                    var calcB = R.Multiply(a[i]) + t;
                    var delta = b[i] - calcB;

                    this.RidgidTransformResult.ReferencePoints[i].DeltaX = Length.FromMetres(delta[0]);
                    this.RidgidTransformResult.ReferencePoints[i].DeltaY = Length.FromMetres(delta[1]);

                    // The fitted point is projected back through the same frame to give Crs1To2.
                    var crs1To2 = localCartesian.Reverse(calcB.ToEngineering3D());
                    var crs1To2Geographic2D = new Geographic2D(crs1To2.Lat, crs1To2.Lon, Geodesy.Instance.Working.Geog2DCrsCode);
                    this.RidgidTransformResult.ReferencePoints[i].Crs1To2 = crs1To2Geographic2D;

                    // Each published observation carries the reading's UTC time converted to
                    // system time.
                    items[i].Key.PublishCrs1(new NavViewCore.Observations.Geographic2DObservation(Common.Time.TimeController.SystemFromUtc(items[i].Value.UtcTime), items[i].Value.Crs1));
                    items[i].Key.PublishCrs2(new NavViewCore.Observations.Geographic2DObservation(Common.Time.TimeController.SystemFromUtc(items[i].Value.UtcTime), items[i].Value.Crs2));
                    items[i].Key.PublishTransformedResult(new NavViewCore.Observations.Geographic2DObservation(Common.Time.TimeController.SystemFromUtc(items[i].Value.UtcTime), crs1To2Geographic2D));

                    // Residual as a distance and an angle from the first local axis: a delta of
                    // (3, 4) m gives 5 m at atan2(4, 3) ≈ 53.1°.
                    var residualAngle = Angle.FromRadians(Math.Atan2(delta[1], delta[0]));
                    var residualDistance = Length.FromMetres(Math.Sqrt(delta[0] * delta[0] + delta[1] * delta[1]));
                    items[i].Key.PublishResidual(new NavViewCore.Observations.DistanceAngleObservation(Common.Time.TimeController.SystemFromUtc(items[i].Value.UtcTime), residualDistance, residualAngle));
                }

                // The angles decomposed from R fill the rotation fields used by TransformHeading,
                // TransformPitch and TransformRoll.
                Rotation.R312_ToRotationAngles(R, out xAxisRotation, out yAxisRotation, out zAxisRotation);

                this.RidgidTransformResult.RotationX = xAxisRotation;
                this.RidgidTransformResult.RotationY = yAxisRotation;
                this.RidgidTransformResult.RotationZ = zAxisRotation;
            }
        }

        #region Math

        private readonly Matrix<double> R;
        private readonly Vector<double> t;
        private readonly Angle zAxisRotation;
        private readonly Angle yAxisRotation;
        private readonly Angle xAxisRotation;
        private readonly LocalCartesian localCartesian;

        /// <summary>
        /// Applies the same forward projection, R·v + t and reverse projection used for the
        /// reference points; any exception yields Geographic2D.Invalid instead of propagating.
        /// </summary>
        public Geographic2D Transform(Geographic2D geographic2D)
        {
            if ((localCartesian == null) || (R == null) || (t == null))
            {
                return Geographic2D.Invalid;
            }
            try
            {
                var engFwd = localCartesian.Forward(new Geographic3D(geographic2D, Length.Empty));
                var calcB = R.Multiply(engFwd.ToVector()) + t;
                var crs1To2 = localCartesian.Reverse(calcB.ToEngineering3D());
                return new Geographic2D(crs1To2.Lat, crs1To2.Lon, Geodesy.Instance.Working.Geog2DCrsCode);
            }
            catch
            {
                return Geographic2D.Invalid;
            }
        }

        /// <summary>
        /// Heading gets only the z-axis angle; pitch uses the x-axis angle and roll the y-axis
        /// angle below.
        /// </summary>
        public Angle TransformHeading(Angle azimuth)
        {
            return azimuth + zAxisRotation;
        }

        public Angle TransformPitch(Angle azimuth)
        {
            return azimuth + xAxisRotation;
        }

        public Angle TransformRoll(Angle azimuth)
        {
            return azimuth + yAxisRotation;
        }

        #endregion
    }

    class RigidTransformAlgorithm
    {
        /// <summary>
        /// Exactly two pairs take the planar bearing fit; any other count goes to the SVD fit.
        /// Lists of different lengths throw.
        /// </summary>
        public static void Algo(IList<Vector<double>> a, IList<Vector<double>> b, out Matrix<double> R, out Vector<double> t)
        {
            if (a.Count != b.Count)
            {
                throw new ArgumentException("a and b must be same length");
            }

            if (a.Count == 2)
            {
                AlgoLinear2D(a, b, out R, out t);
                return;
            }

            AlgoSvd(a, b, out R, out t);
        }

        /// <summary>
        /// The cross-covariance H = A'ᵀB' of the centred points is factorised as U·S·Vᵀ, and R =
        /// V·Uᵀ is the rotation that best aligns them; the translation then carries centroid A onto
        /// centroid B.
        /// </summary>
        static void AlgoSvd(IList<Vector<double>> a, IList<Vector<double>> b, out Matrix<double> R, out Vector<double> t)
        {
            //Compute the centroids of the data sets
            var centroidA = a.Centroid();
            var centroidB = b.Centroid();

            //Center the points (subtract the centroid)
            var aPrime = a.CenterPoints(centroidA);
            // Centring both sets removes the translation, so the cross-covariance below depends
            // only on the rotation.
            var bPrime = b.CenterPoints(centroidB);

            //Perform SVD on the cross-covariance matrix
            var svd = aPrime.Transpose().Multiply(bPrime).Svd(true);

            //Calculate R using u and vt
            R = svd.VT.Transpose() * svd.U.Transpose();

            // left-handed coordinate system case
            // M. Sorkine-Hornung and M. Rabinovich, "Least-Squares Rigid Motion Using SVD," 2017.
            if (R.Determinant() < 0)
            {
                // Negating the last column of V, not a row of R, gives the nearest rotation.
                var v = svd.VT.Transpose();
                for (int i = 0; i < v.RowCount; i++)
                {
                    v[i, v.ColumnCount - 1] *= -1;
                }
                // Rebuilt from the modified V, so det(R) becomes +1.
                R = v * svd.U.Transpose();
            }

            //Calculate translation IMatrix using R and centroids
            t = (-R).Multiply(centroidA) + centroidB;
        }

        /// <summary>
        /// Rotation comes from the bearing of the segment from the first to the second point in
        /// each set, so segment lengths don't affect R.
        /// </summary>
        static void AlgoLinear2D(IList<Vector<double>> a, IList<Vector<double>> b, out Matrix<double> R, out Vector<double> t)
        {
            if (a.Count != 2 || b.Count != 2)
            {
                throw new ArgumentException("Algorithm is only valid for the 2D linear case");
            }

            //Compute the centroids of the data sets
            var centroidA = a.Centroid();
            var centroidB = b.Centroid();

            // Compute angles between points
            Angle deltaThetaA = Angle.FromRadians(Math.Atan2(a[1][0] - a[0][0], a[1][1] - a[0][1])).NormalizePositive();
            // Atan2(dx, dy) measures from the second axis toward the first: e.g. a from (0,0) to
            // (0,10) gives 0° and b from (0,0) to (10,0) gives 90°, so the rotation is 90°.
            Angle deltaThetaB = Angle.FromRadians(Math.Atan2(b[1][0] - b[0][0], b[1][1] - b[0][1])).NormalizePositive();

            //Calculate R using rotation angle
            var rotation = deltaThetaB - deltaThetaA;
            // Rotation.R3 turns the angle difference into R; the translation then takes centroid A
            // onto centroid B.
            R = Rotation.R3(rotation);

            //Calculate translation IMatrix using R and centroids
            t = (-R).Multiply(centroidA) + centroidB;
        }
    }
}
