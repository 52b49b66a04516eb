/*
 * Fits a rotation and translation that carry reference points' body-frame coordinates onto their
 * geographic positions, then turns any body lever arm into a geographic position with that fit.
 * Geographic positions first go into a local Cartesian frame anchored at the first item, so both
 * sides are in metres. The constructor also records residuals and rotation angles in
 * RigidTransformLocalResult, and publishes each reference's inputs, fitted position and residual
 * through that reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.MathEx;
using ElleVo.NavViewCore.Observations;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.RelativePosition.Models
{
    internal class RigidTransformLocalState
    {
        /// <summary>
        /// Set together by RigidTransformAlgorithm.Algo; a body vector x maps to R·x + t in the
        /// local Cartesian frame.
        /// </summary>
        private readonly Matrix<double> R;
        private readonly Vector<double> t;
        private readonly Angle zAxisRotation;
        private readonly Angle yAxisRotation;
        private readonly Angle xAxisRotation;
        private readonly LocalCartesian localCartesian;
        
        public RigidTransformLocalResult? RigidTransformLocalResult { get; }
        
        #region CRS Conversions

        private Geographic3D ToGeographic3D(Geographic3D value, bool solve3D)
        {
            // With solve3D false, the height becomes Length.Empty, so only latitude and longitude
            // feed the frame.
            return solve3D ? value : new Geographic3D(value.Lat, value.Lon, Length.Empty);
        }
        
        private Vector<double> ToVector(Engineering3D value, bool solve3D)
        {
            // With solve3D false, Z is forced to zero: (3, 4, 5) m becomes (3, 4, 0).
            return solve3D 
                ? Vector<double>.Build.Dense(new[] { value.X.Metres, value.Y.Metres, value.Z.Metres })
                : Vector<double>.Build.Dense(new[] { value.X.Metres, value.Y.Metres, 0 });
        }
        #endregion CRS Conversions

        public RigidTransformLocalState(IReadOnlyList<KeyValuePair<RigidTransformLocalReference, ReferencePointLocalEventArgs>> items, bool solve3D)
        {
            // Two references are the minimum accepted; fewer throws ArgumentException.
            if (items.Count < 2)
            {
                throw new ArgumentException("Must have at least two reference points");
            }
            
            // The frame is anchored at whichever item comes first, so each converted reference is
            // a metre offset from that position.
            localCartesian = new LocalCartesian(ToGeographic3D(items.First().Value.Crs2, solve3D), Geodesy.Instance.Working.Ellipsoid);
            RigidTransformLocalResult = new RigidTransformLocalResult();
            List<Vector<double>> crs1pts = new List<Vector<double>>();
            List<Vector<double>> crs2pts = new List<Vector<double>>();
            
            foreach (var item in items)
            {
                crs1pts.Add(ToVector(item.Value.Crs1, solve3D));
                crs2pts.Add(localCartesian.Forward(ToGeographic3D(item.Value.Crs2, solve3D)).ToVector());
                RigidTransformLocalResult.ReferencePoints.Add(new ReferencePointLocalResult()
                {
                    Name = item.Key.Name,
                    MeasurementTime = item.Value.UtcTime,
                    Crs1 = item.Value.Crs1,
                    Crs2 = item.Value.Crs2
                });
            }

            if (crs1pts.Count > 1 && crs2pts.Count > 1)
            {
                RigidTransformAlgorithm.Algo(crs1pts, crs2pts, out R, out t);

                RigidTransformLocalResult.TranslationX = Length.FromMetres(t[0]);
                RigidTransformLocalResult.TranslationY = Length.FromMetres(t[1]);
                RigidTransformLocalResult.TranslationZ = Length.FromMetres(t[2]);

                for (var i = 0; i < crs2pts.Count; i++)
                {
                    // delta is measured minus fitted in the local frame: measured (10, 5, 0) and
                    // fitted (9.8, 5.1, 0) give (0.2, -0.1, 0).
                    var returnVal = R.Multiply(crs1pts[i]) + t;
                    var delta = crs2pts[i] - returnVal;

                    RigidTransformLocalResult.ReferencePoints[i].DeltaX = Length.FromMetres(delta[0]);
                    RigidTransformLocalResult.ReferencePoints[i].DeltaY = Length.FromMetres(delta[1]);
                    RigidTransformLocalResult.ReferencePoints[i].DeltaZ = Length.FromMetres(delta[2]);
                    
                    // The fitted local vector is turned back into geographic form for Crs1To2 and
                    // for the transformed-result observations.
                    var crs1lla = returnVal.ToEngineering3D();
                    var crs2Temp = localCartesian.Reverse(crs1lla);
                    RigidTransformLocalResult.ReferencePoints[i].Crs1To2 = crs2Temp;

                    if (items[i].Value.Crs1.IsValid)
                    {
                        // Each observation is stamped with that reference's own UTC measurement
                        // time converted to system time.
                        items[i].Key.PublishCrs1(new LeverArmObservation(TimeController.SystemFromUtc(items[i].Value.UtcTime), items[i].Value.Crs1));
                    }
                    
                    if (items[i].Value.Crs2.Is2DValid)
                    {
                        items[i].Key.PublishCrs2(new Geographic2DObservation(TimeController.SystemFromUtc(items[i].Value.UtcTime), items[i].Value.Crs2));
                    }

                    // The measured elevation is published only in 3D mode.
                    if (solve3D)
                    {
                        if (items[i].Value.Crs2.Elevation.IsValid)
                        {
                            items[i].Key.PublishCrs2(new ElevationObservation(TimeController.SystemFromUtc(items[i].Value.UtcTime), items[i].Value.Crs2.Elevation));
                        }
                    }
                    
                    var crs1LatLon = new Geographic2D(crs2Temp.Lat, crs2Temp.Lon, Geodesy.Instance.Working.Geog2DCrsCode);
                    if (crs1LatLon.IsValid)
                    {
                        items[i].Key.PublishTransformedResult(new Geographic2DObservation(TimeController.SystemFromUtc(items[i].Value.UtcTime), crs1LatLon));
                    }

                    if (crs1lla.IsValid)
                    {
                        items[i].Key.PublishTransformedResult(new LeverArmObservation(TimeController.SystemFromUtc(items[i].Value.UtcTime), crs1lla));
                    }
                    
                    // Only the first two residual components are used: delta (0.2, -0.1, 0) gives
                    // atan2 of about -26.57 degrees and a distance of about 0.224 m.
                    var azimuth = Angle.FromDegrees(Math.Atan2(delta[1], delta[0]) * 180.0 / Math.PI);
                    var distance = Length.FromMetres(Math.Sqrt((delta[0] * delta[0]) + (delta[1] * delta[1])));
                    items[i].Key.PublishResidual(new DistanceAngleObservation(TimeController.SystemFromUtc(items[i].Value.UtcTime), distance, azimuth));
                }

                // Angles about X, Y and Z are taken from R after all residuals are published.
                Rotation.R312_ToRotationAngles(R, out xAxisRotation, out yAxisRotation, out zAxisRotation);

                RigidTransformLocalResult.RotationX = xAxisRotation;
                RigidTransformLocalResult.RotationY = yAxisRotation;
                RigidTransformLocalResult.RotationZ = zAxisRotation;
            }
        }
        
        public Geographic3D Transform(Engineering3D leverArm)
        {
            // With no fit stored there is nothing to apply, so the result is invalid.
            if (localCartesian == null || R == null || t == null)
            {
                return Geographic3D.Invalid;
            }

            try
            {
                // All three lever-arm components are used, even though the fit zeros body Z in 2D
                // mode. An exception during transform or reverse conversion returns
                // Geographic3D.Invalid.
                var leverArmVector = Vector<double>.Build.Dense(new[] { leverArm.X.Metres, leverArm.Y.Metres, leverArm.Z.Metres });
                var returnVal = R.Multiply(leverArmVector) + t;
                return localCartesian.Reverse(returnVal.ToEngineering3D());
            }
            catch
            {
                // NOP
            }

            return Geographic3D.Invalid;
        }
    }
}
