using System;
using System.Collections.Generic;
using MathNet.Numerics.LinearAlgebra;
using ElleVo.Common.Coordinates;
using System.Windows.Media.Media3D;

using System.Linq;
using ElleVo.Common.Units;

namespace ElleVo.MathEx
{
    // https://electronics.stackexchange.com/questions/414528/converting-imu-orientation-values-from-euler-rotations-to-vector-vector-rotation

    #region Extensions

    /// <summary>
    /// Body cartesian extensions.
    /// </summary>
    public static class BodyCartesianExtensions
    {
        /// <summary>
        /// This value will be the same as yaw mapping to body rotation angle.
        /// </summary>
        /// <param name="heading"></param>
        /// <returns></returns>
        public static Angle YawFromHeadingRotation(this Angle heading)
        {
            // Heading and yaw are the same angle measured with the opposite sense of rotation, so
            // converting is just negating it; applying this twice returns the input.
            return heading.Inverse();
        }

        /// <summary>
        /// The yaw axis will be the same value but the rotation of X will be in the opposite direction.
        /// </summary>
        /// <param name="yaw"></param>
        /// <returns></returns>
        public static Angle HeadingFromYawRotation(this Angle yaw)
        {
            // Same negation as YawFromHeadingRotation; the two are interchangeable, and each
            // undoes the other.
            return yaw.Inverse();
        }
    }

    #endregion
    
    /// <summary>
    ///
    /// B       Body Cartesian System
    /// L       Local Cartesian System
    /// M       Mapping Frame
    /// 
    /// RBS = Rotation with respect to the given System
    /// 
    /// P = Vector (e.g. a point such as a laser point or camera intersection)
    /// T(PS, VS) = Translation of Vector within a system.
    ///
    ///  /PM\   / Rbm ,  TbmM \   / PB \
    /// |TM | 73| 0    ,	  1  | | 1  | = TBM * PB
    /// 
    /// 
    ///  /PM\      /    Rbm , TbmM \ /PB\    /SB\   /PrB\
    /// |TBM| = TL_|_[ 0        , 1 ]* |1| + |1| + |0 |
    /// 
    /// 
    /// TbmM = TBM(PB) - TBM(SB) - Tlm(Prb)
    /// 
    /// </summary>
    public class BodyCartesian
    {
        #region Private Members
        /// <summary>
        /// Rotation matrix from the given mapping frame to a local cartesian system.
        /// </summary>
        Matrix<double> Rle;

        /// <summary>
        /// Rotation matrix from the given local cartesian system to the mapping frame.
        /// </summary>
        Matrix<double> Rel;

        /// <summary>
        /// Rotation from the body system into the local level system, rebuilt from yaw, pitch and
        /// roll by WithBodyState.
        /// </summary>
        Matrix<double> Rbl;

        /// <summary>
        /// Rotation from the local level system back into the body system; built from the
        /// un-negated angles in the reverse multiplication order, so it is the transpose of Rbl.
        /// </summary>
        Matrix<double> Rlb;

        /// <summary>
        /// The position of the origin of the body cartesian system, relative to the local cartesian system.
        /// </summary>
        private Vector<double> bodyLocalLevel;

        /// <summary>
        /// Returns the available rotation sequence options with a friendly string name.
        /// </summary>
        public static IEnumerable<Tuple<RotationSequence, string>> RotationSequenceOptions
        {
            get
            {
                // The tuples pair each sequence with a display label; the labels name the axis
                // applied first, which is the rightmost factor of the product.
                yield return Tuple.Create(RotationSequence.ZXY, "Z-X-Y (Y first)");
                yield return Tuple.Create(RotationSequence.ZYX, "Z-Y-X (X first)");
            }
        }

        /// <summary>
        /// Returns the available rotation sequence options for an IMU with a friendly string name.
        /// </summary>
        public static IEnumerable<Tuple<RotationSequence, string>> ImuRotationSequenceOptions
        {
            get
            {
                // Same sequences as RotationSequenceOptions, labelled in heading, pitch and roll
                // terms; for this IMU naming, rotation about the first axis is roll and about the
                // second is pitch.
                yield return Tuple.Create(RotationSequence.ZXY, "H-P-R (Roll first)");
                yield return Tuple.Create(RotationSequence.ZYX, "H-R-P (Pitch first)");
            }
        }
        #endregion

        #region Constructors


        /// <summary>
        /// Creates a new rigid body transformation.
        /// </summary>
        public BodyCartesian(LocalCartesian localCartesian, RotationSequence rotationSequence = RotationSequence.ZXY)
        {
            // Rbm, Rmb and bodyLocalLevel stay unset until WithBodyState runs; transform calls
            // made before that fail on null members.
            this.LocalCartesian = localCartesian;
            this.RotationSequence = rotationSequence;

            // initialize the rotation matrices to identity, which can be used in the case that none is provided.
            Rle = Rel = Rbl = Rlb = Matrix<double>.Build.SparseIdentity(3);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the mathematics model for inertial navigation system.
        /// </summary>
        public LocalCartesian LocalCartesian { get; }

        /// <summary>
        /// Rotation order. Default is Z-X-Y.
        /// </summary>
        public RotationSequence RotationSequence { get; }

        /// <summary>
        /// Rbm is the rotation matrix from the body cartesian system to the mapping frame.
        /// This assumes the vector is on the body of the vehicle.
        /// </summary>
        public Matrix<double> Rbm { get; private set; }

        /// <summary>
        /// The ToMapping and FromMapping helpers read Rbm or Rmb, so they are only usable after
        /// WithBodyState.
        /// </summary>
        private Matrix<double> ToMapping(Matrix<double> rotation) => Rbm.Multiply(rotation);

        private Vector<double> ToMapping(Vector<double> leverArm) => Rbm.Multiply(leverArm);

        private Matrix<double> FromMapping(Matrix<double> rotation) => rotation * Rmb;

        private Vector<double> FromMapping(Vector<double> leverArm) => leverArm * Rmb;

        /// <summary>
        /// Rmb is the rotation matrix from the mapping frame to the body cartesian.
        /// This assumes the vector is a mapped vector.
        /// </summary>
        public Matrix<double> Rmb { get; private set; }

        /// <summary>
        /// Gets the origin of the rigid body in geographic 3D coordinates.
        /// </summary>
        public Geographic3D BodyOrigin { get; private set; }

        /// <summary>
        /// Gets the origin of the rigid body in local level coordinates.
        /// </summary>
        public Engineering3D BodyOriginLocalLevel => bodyLocalLevel.ToEngineering3D();

        /// <summary>
        /// Initializes the geographic location of body, in geographic 3D coordinates.
        /// Also provides the Euler angles describing the body's ((pose)).
        /// </summary>
        /// <remarks>
        /// 
        /// see https://mecharithm.com/3d-rotation-using-euler-angle-sequence-in-matlab/
        /// </remarks>
        public BodyCartesian WithBodyState(Geographic2D geographic2D, Length elevation, Angle yaw, Angle pitch, Angle roll)
        {
            // yaw -90, x-axis -> zX
            Matrix<double> Rlx = Rotation.R3(Angle.FromDegrees((-90) - geographic2D.Lon.DecimalDegrees));

            // pitch -90, (zX) -> zY
            Matrix<double> Rxy = Rotation.R1(Angle.FromDegrees((-90) + geographic2D.Lat.DecimalDegrees));

            // Longitude rotation is applied after latitude rotation here; Rel below uses the
            // negated angles in the opposite order so that it is the inverse of Rle.
            Rle = Rlx.Multiply(Rxy);

            // yaw 90, y-axis -> Zx
            Matrix<double> Ryx = Rotation.R3(Angle.FromDegrees(90 + geographic2D.Lon.DecimalDegrees));

            // pitch 90, (zy) -> zx
            Matrix<double> Rxz = Rotation.R1(Angle.FromDegrees(90 - geographic2D.Lat.DecimalDegrees));

            // Rxz is applied after Ryx, the reverse of Rle, which makes Rel the transpose of Rle;
            // Init relies on the pair cancelling.
            Rel = Rxz.Multiply(Ryx);

            Matrix<double> R1, R2, R3;

            //https://en.wikipedia.org/wiki/Axes_conventions
            //If α is yaw (or heading) starting from +E
            //β is pitch, and γ is roll, then the rotation
            //matrix ((4)) performs the transformation from
            //the EDUcoordinate frame into the body-fixed
            //frame by Z-Y-X Euler angles (ϕ = γ , θ = β , ψ = α)
            // Rotation values given to x then y to z

            R1 = Rotation.R1(pitch.Inverse());
            // Pitch drives R1 (the X axis) and roll drives R2 (the Y axis), so the forward axis of
            // the body is Y.
            R2 = Rotation.R2(roll.Inverse());
            R3 = Rotation.R3(yaw.Inverse());

            // Only ZXY and ZYX are handled; any other sequence leaves Rbl as it was before this
            // call, which is identity on the first call.
            switch (RotationSequence)
            {
                case RotationSequence.ZXY: // Yaw, then Roll, then Pitch
                    // The rightmost factor acts first: roll (R2), then pitch (R1), then yaw (R3),
                    // matching the "Y first" label.
                    Rbl = R3 * R1 * R2;
                    break;
                case RotationSequence.ZYX:// Yaw, then Pitch, then Roll
                    Rbl = R3 * R2 * R1;
                    break;
            }

            // Positive angles with the product reversed give the inverse of Rbl, because each
            // Rn(-a) is the transpose of Rn(a).
            R1 = Rotation.R1(pitch);
            R2 = Rotation.R2(roll);
            R3 = Rotation.R3(yaw);

            switch (RotationSequence)
            {
                case RotationSequence.ZXY: // Yaw, then Roll, then Pitch
                    // Reverse of the ZXY product above: yaw first, then pitch, then roll, undoing
                    // Rbl.
                    Rlb = R2 * R1 * R3;
                    break;
                case RotationSequence.ZYX:// Yaw, then Pitch, then Roll
                    Rlb = R1 * R2 * R3;
                    break;
            }

            // Init must run after both rotation pairs are rebuilt, because Rbm and Rmb are
            // products of them and the LocalCartesian rotations.
            Init();

            // The origin must be set before the forward projection below, which converts it into
            // local level coordinates.
            BodyOrigin = new Geographic3D(geographic2D, elevation);

            // Compute the body cartesian origin relative to the local cartesian 
            bodyLocalLevel = LocalCartesian.Forward(BodyOrigin).ToVector();

            // Returns this so construction and state can be chained; repeated calls overwrite all
            // rotations and the origin.
            return this;
        }

        private void Init()
        {
            // Rbm is the rotation matrix from the body cartesian system to the mapping frame.
            Rbm = LocalCartesian.Rem.Multiply(Rle.Multiply(Rbl));
            // Each factor is the inverse of the matching factor in Rbm, in reverse order, so Rmb
            // is the inverse of Rbm when Rme is the inverse of Rem.
            Rmb = Rlb.Multiply(Rel).Multiply(LocalCartesian.Rme);
        }

        /// <summary>
        /// Transforms a local cartesian coordinate as a body relative cartesian coordinate.
        /// </summary>
        private Vector<double> ToBody(Vector<double> localCartesian)
        {
            // translate
            Vector<double> dif = localCartesian - bodyLocalLevel;

            // rotate
            return Rmb.Multiply(dif);
        }

        /// <summary>
        /// Rotate the local cartesian coordinate into the body coordinate.
        /// </summary>
        public Engineering3D ToBody(Engineering3D localCartesian)
        {
            // The body origin is subtracted before rotating, so the local level origin maps to
            // minus the body origin's position expressed in body axes.
            return ToBody(localCartesian.ToVector()).ToEngineering3D();
        }

        /// <summary>
        /// Convert a geographic coordinate into a body cartesian
        /// </summary>
        public Engineering3D ToBody(Geographic3D value)
        {
            // Forward projects into the LocalCartesian frame, which must be the same frame that
            // bodyLocalLevel was computed in.
            Vector<double> euc = LocalCartesian.Forward(value).ToVector();
            return ToBody(euc).ToEngineering3D();
        }

        /// <summary>
        /// Convert a body relative cartesian point into a geographic coordinate.
        /// </summary>
        public Geographic3D ToGeographic3D(Engineering3D value)
        {
            // rotate into the cartesian system
            Vector<double> v1 = Rbm.Multiply(value.ToVector());

            // translate into the local level system.
            Vector<double> vl = bodyLocalLevel + v1;

            // Rotation happens before translation, the exact inverse order of ToBody, so ToBody
            // followed by this returns the starting point up to rounding.
            return LocalCartesian.Reverse(vl);
        }

        /// <summary>
        /// Convert a body relative cartesian vector into a local level cartesian vector.
        /// </summary>
        public Engineering3D ToLocalCartesian(Engineering3D value)
        {
            // rotate into the cartesian system
            Vector<double> v1 = Rbm.Multiply(value.ToVector());

            // translate into the local level system.
            return (bodyLocalLevel + v1).ToEngineering3D();
        }

        /// <summary>
        /// Convert a geographic point into a local level cartesian point
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public Engineering3D ToLocalCartesian(Geographic3D value) => LocalCartesian.Forward(value);

        /// <summary>
        /// Convert a body relative cartesian vector into a local level cartesian vector,
        /// and orient with respect to the given mapping frame.
        /// </summary>
        public Engineering3D ToBodyRelativeMapping(Engineering3D value)
        {
            // rotate only into the cartesian system
            return Rbm.Multiply(value.ToVector()).ToEngineering3D();
        }

        /// <summary>
        /// Create a rigid transform from the body cartesian system to the mapping frame system.
        /// </summary>
        public Matrix<double> BuildBodyToMappingRigidTransform()
        {
            // euclidean rigid transform
            Matrix<double> rigidTransform = Matrix<double>.Build.DenseIdentity(4);

            // rotation data
            rigidTransform.SetSubMatrix(0, 0, Rbm);

            // translation data
            rigidTransform[0, 3] = bodyLocalLevel[0];
            // The translation column holds the body origin in local level coordinates, while the
            // rotation block is Rbm, so the result matches ToLocalCartesian rather than a full
            // geographic transform.
            rigidTransform[1, 3] = bodyLocalLevel[1];
            rigidTransform[2, 3] = bodyLocalLevel[2];

            // Row 3 stays [0,0,0,1] from the identity, so the matrix acts on homogeneous points
            // with w equal to 1.
            return rigidTransform;
        }

        /// <summary>
        /// Calculates the yaw, pitch, and roll as Euler angles which transform the body cartesian system into
        /// the local level tangent plane with parallel axes (a.k.a. mapping frame).
        /// Sign conventions are positive when the body system is rotated counterclockwise (upward) relative
        /// to the mapping frame, when viewed from the positive end of the forward axis, and with standard
        /// rotation sequence (Z-X-Y, where Y is rotated first, using 1-2-3 axis icons when forward axis is Y).
        /// 
        /// The angles are given in the order of yaw, pitch, then roll, which is equivalent the rotation sequence "Z-X-Y",
        /// which means the yaw is rotated first, then we apply the pitch, and finally the roll.
        /// </summary>
        /// <returns></returns>
        /// <remarks>
        /// http://www.sedris.org/wg8home/Documents/WG80462.pdf >> look dcm2angle
        /// https://mecharithm.com/3d-rotation-using-euler-angle-sequence-in-matlab/
        /// </remarks>
        public RotationAngles GetMappingToBodyRotationAngles() => RigidTransform.GetPoseRotationAngles(Rmb, (RotationSequence == RotationSequence.ZXY ? RotationSequence.YXZ : RotationSequence.XYZ));

        /// <summary>
        /// Calculates the yaw, pitch, and roll as Euler angles which transform the body frame into
        /// the mapping frame with parallel axes.
        /// 
        /// Sign conventions are positive when the body system is rotated counterclockwise (upward) relative
        /// to the mapping frame, when viewed from the positive end of the forward axis, and with standard
        /// rotation sequence (Z-X-Y, where Y is rotated first, using 1-2-3 axis icons when forward axis is Y).
        /// 
        /// The angles are given in the order of yaw, pitch, then roll, which is equivalent the rotation sequence "Z-X-Y",
        /// which means the yaw is rotated first, then we apply the pitch, and finally the roll.
        /// </summary>
        public RotationAngles GetBodyToMappingRotationAngles() => RigidTransform.GetPoseRotationAngles(Rbm, RotationSequence);

        #endregion
    }
}
