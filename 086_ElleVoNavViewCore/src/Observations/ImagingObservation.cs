namespace ElleVo.NavViewCore.Observations
{
    using System;
    using System.Collections.Generic;
    using System.Windows.Media.Media3D;

    using MathNet.Numerics.LinearAlgebra;

    using Observations.ViewModels;

    /// <inheritdoc />
    /// <summary>
    /// Real-time imaging observation.
    /// </summary>
    public class ImagingObservation : Observation
    {
        /// <summary>
        /// Reference-frame lists are built once, on first read of any ReferenceCartesian property,
        /// and stay cached; later changes to the cartesian or spherical lists or to
        /// RigidBodyTransform are not seen.
        /// </summary>
        private Lazy<List<double>> referenceX;
        private Lazy<List<double>> referenceY;
        private Lazy<List<double>> referenceZ;
        /// <summary>
        /// Both bounds are cached on first read in the same way, so they describe the points as
        /// they stood at that moment.
        /// </summary>
        private Lazy<Rect3D> sensorBounds;
        private Lazy<Rect3D> referenceBounds;

        /// <inheritdoc cref="Observation(System.TimeSpan)"/>
        public ImagingObservation(TimeSpan systemTime) : base(systemTime)
        {
        }

        /// <summary>Rigid body transform: relates back to reference coordinate system.</summary>
        public RigidBodyTransform RigidBodyTransform { get; set; }

        /// <summary>Type of coordinate system used.</summary>
        public CoordinateSystem CoordinateSystem { get; set; }

        /// <summary>Acquisition start time.</summary>
        public TimeSpan AcquisitionStartTime => SystemTime;

        /// <summary>Acquisition end time.</summary>
        public TimeSpan AcquisitionEndTime { get; set; }

        /// <summary>Cartesian X coordinate in the current coordinate system.</summary>
        public List<double> CartesianX { get; set; }

        /// <summary>Cartesian Y coordinate in the current coordinate system.</summary>
        public List<double> CartesianY { get; set; }

        /// <summary>Cartesian Z coordinate in the current coordinate system.</summary>
        public List<double> CartesianZ { get; set; }

        /// <summary>Spherical range coordinate in the current coordinate system.</summary>
        public List<double> SphericalRange { get; set; }

        /// <summary>Spherical azimuth coordinate in the current coordinate system.</summary>
        public List<double> SphericalAzimuth { get; set; }

        /// <summary>Spherical azimuth start coordinate in the current coordinate system.</summary>
        public double? SphericalAzimuthStart { get; set; }

        /// <summary>Spherical azimuth step coordinate in the current coordinate system.</summary>
        public double? SphericalAzimuthStep { get; set; }

        /// <summary>Spherical elevation coordinate in the current coordinate system.</summary>
        public List<double> SphericalElevation { get; set; }

        /// <summary>Reference frame cartesian x coordinate.</summary>
        public List<double> ReferenceCartesianX
        {
            get
            {
                // Builds the reference lists before the first read of the property; the X, Y and Z
                // getters share one build.
                EnsureReferenceCartesianCoordinates();
                return referenceX.Value;
            }
        }

        /// <summary>Reference frame cartesian y coordinate.</summary>
        public List<double> ReferenceCartesianY
        {
            get
            {
                EnsureReferenceCartesianCoordinates();
                return referenceY.Value;
            }
        }

        /// <summary>Reference frame cartesian z coordinate.</summary>
        public List<double> ReferenceCartesianZ
        {
            get
            {
                EnsureReferenceCartesianCoordinates();
                return referenceZ.Value;
            }
        }

        /// <summary>The sensor frame bounding box.</summary>
        public Rect3D SensorBounds
        {
            get
            {
                if (sensorBounds != null)
                {
                    return sensorBounds.Value;
                }
                // Making sure of the cartesian lists first means that for a spherical scan
                // CartesianX is filled before the bounds lambda reads it.
                EnsureReferenceCartesianCoordinates();
                sensorBounds = new Lazy<Rect3D>(() => CreateBounds(CartesianX, CartesianY, CartesianZ));
                return sensorBounds.Value;
            }
        }

        /// <summary>The reference frame bounding box.</summary>
        public Rect3D ReferenceBounds
        {
            get
            {
                if (referenceBounds != null)
                {
                    return referenceBounds.Value;
                }
                EnsureReferenceCartesianCoordinates();
                referenceBounds = new Lazy<Rect3D>(() => CreateBounds(ReferenceCartesianX, ReferenceCartesianY, ReferenceCartesianZ));
                return referenceBounds.Value;
            }
        }

        /// <summary>Signal intensity value.</summary>
        public short[] Intensity { get; set; }

        /// <inheritdoc cref="Observation"/>
        public override ObservationViewModel GetViewModel()
        {
            return new ImagingObservationViewModel(this);
        }
        
        /// <summary>
        /// A transform that is zero translation and identity rotation counts as none, so the
        /// reference lists are the sensor lists themselves rather than copies.
        /// </summary>
        private bool HasTransform => RigidBodyTransform != null && (RigidBodyTransform.Translation != Translation.Zero || RigidBodyTransform.Rotation != Quaternion.Identity);

        /// <summary>
        /// Gets the spherical coordinate for a particular azimuth index.
        /// This will handle the case where spherical step and start values are specified
        /// as well as the case where all indices are specified.
        /// </summary>
        public double GetSphericalAzimuth(int idx)
        {
            // Start and step take precedence over the SphericalAzimuth list; both must be set. For
            // example start 0.1, step 0.01 and index 5 give 0.15.
            if ((SphericalAzimuthStart != null) && (SphericalAzimuthStep != null))
            {
                return SphericalAzimuthStart.Value + (SphericalAzimuthStep.Value * idx);
            }
            // With neither start/step nor a list the azimuth is 0, so every point lies along the x
            // axis.
            return SphericalAzimuth?[idx] ?? 0;
        }

        private void SphericalToCartesian()
        {
            // A non-null CartesianX counts as already converted, including lists set directly by
            // the caller, so conversion runs once.
            if (CartesianX != null)
                return;

            CartesianX = new List<double>(SphericalRange.Count);
            CartesianY = new List<double>(SphericalRange.Count);
            CartesianZ = new List<double>(SphericalRange.Count);
            // SphericalRange sets the point count; azimuth and elevation lists must have at least
            // as many entries.
            for (int i = 0; i < SphericalRange.Count; i++)
            {
                var r = SphericalRange[i];
                var phi = GetSphericalAzimuth(i);
                // Angles are passed straight to Math.Cos and Math.Sin, so they must be in radians;
                // a missing elevation list puts all points in the z = 0 plane.
                var theta = SphericalElevation?[i] ?? 0;
                // Elevation is measured from the horizontal plane, not from the z axis. For
                // example r = 2, theta = 0, phi = π/2 gives (0, 2, 0).
                var x = r * Math.Cos(theta) * Math.Cos(phi);
                var y = r * Math.Cos(theta) * Math.Sin(phi);
                var z = r * Math.Sin(theta);
                CartesianX.Add(x);
                CartesianY.Add(y);
                CartesianZ.Add(z);
            }
        }

        private void EnsureCartesianValid()
        {
            switch (CoordinateSystem)
            {
                case CoordinateSystem.Cartesian:
                    break;
                case CoordinateSystem.Spherical:
                    SphericalToCartesian();
                    break;
                default:
                    // Any coordinate system other than Cartesian or Spherical throws here, and so
                    // does every reference, bounds or sensor getter that reaches this method.
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>Gets the cartesian coordinates.</summary>
        /// <param name="cartesianX">The cartesian x coordinate.</param>
        /// <param name="cartesianY">The cartesian y coordinate.</param>
        /// <param name="cartesianZ">The cartesian z coordinate.</param>
        public void GetSensorCartesianCoordinates(out List<double> cartesianX, out List<double> cartesianY, out List<double> cartesianZ)
        {
            EnsureCartesianValid();
            cartesianX = CartesianX;
            cartesianY = CartesianY;
            cartesianZ = CartesianZ;
        }

        private void EnsureReferenceCartesianCoordinates()
        {
            // The first reference list stands for all three; they are always assigned together.
            if (referenceX != null)
            {
                return;
            }

            EnsureCartesianValid();

            if (HasTransform)
            {
                // The transformed lists are captured in locals so the lazies return the same
                // computed instances on every read.
                ToReferenceCartesianCoordinate(CartesianX, CartesianY, CartesianZ, out var localReferenceX, out var localReferenceY, out var localReferenceZ);
                referenceX = new Lazy<List<double>>(() => localReferenceX);
                referenceY = new Lazy<List<double>>(() => localReferenceY);
                referenceZ = new Lazy<List<double>>(() => localReferenceZ);
            }
            else
            {
                // Without a transform the reference lists alias the sensor lists, so a change to
                // one shows in the other.
                referenceX = new Lazy<List<double>>(() => CartesianX);
                referenceY = new Lazy<List<double>>(() => CartesianY);
                referenceZ = new Lazy<List<double>>(() => CartesianZ);
            }
        }

        /// <summary>
        /// Transforms sensor rigid body transform to reference.
        /// </summary>
        /// <param name="sensorX">The sensor x coordinate.</param>
        /// <param name="sensorY">The sensor y coordinate.</param>
        /// <param name="sensorZ">The sensor z coordinate.</param>
        /// <param name="referenceX">The reference x coordinate.</param>
        /// <param name="referenceY">The reference y coordinate.</param>
        /// <param name="referenceZ">The reference z coordinate.</param>
        public void ToReferenceCartesianCoordinate(List<double> sensorX, List<double> sensorY, List<double> sensorZ, out List<double> referenceX, out List<double> referenceY, out List<double> referenceZ)
        {
            referenceX = new List<double>(sensorX.Count);
            referenceY = new List<double>(sensorX.Count);
            referenceZ = new List<double>(sensorX.Count);

            // Reads RigidBodyTransform directly, so this public method needs a non-null transform
            // even when called from outside.
            var rotationMatrix = RigidBodyTransform.Rotation.Matrix;
            var translationVector = RigidBodyTransform.Translation.Vector;
            for (int i = 0; i < sensorX.Count; i++)
            {
                // Z may be absent and is then taken as 0; X and Y must be present and at least as
                // long as sensorX.
                var sensorVector = Vector<double>.Build.DenseOfArray(new[] { sensorX[i], sensorY[i], sensorZ?[i] ?? 0 });
                // The point is rotated first and then translated, so the translation is expressed
                // in the reference frame.
                var referenceVector = (rotationMatrix * sensorVector) + translationVector; // this is not a commutative operation and order is important
                referenceX.Add(referenceVector[0]);
                referenceY.Add(referenceVector[1]);
                referenceZ.Add(referenceVector[2]);
            }
        }

        private Rect3D CreateBounds(List<double> x, List<double> y, List<double> z)
        {
            var bounds = Rect3D.Empty;
            // The point count is taken from the first non-null list, and missing lists contribute
            // 0 on that axis.
            var length = x?.Count ?? y?.Count ?? z?.Count ?? 0;
            for (int i = 0; i < length; i++)
            {
                // Starting from Rect3D.Empty, no points leave the bounds empty; one point gives a
                // box of zero size.
                bounds.Union(new Point3D(x?[i] ?? 0, y?[i] ?? 0, z?[i] ?? 0));
            }
            return bounds;
        }
    }
}
