using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Spatial.Euclidean;
using System;

namespace ElleVo.MathEx
{
    /// <summary>
    /// Places a sensor on a BodyCartesian. It chains the sensor-to-body rotation Rsb, the mounting
    /// rotation Tsb and the body-to-mapping rotation Rbm, then offsets by the lever arm. Every
    /// With* call clears isInitialized, so the next conversion or rotation read rebuilds the
    /// cached values.
    /// </summary>
    public class SensorCartesian
    {
        private Matrix<double> Rsb;
        private Matrix<double> Rbs;
        private Matrix<double> Rsm;
        private Matrix<double> Rms;

        private Vector<double> sensorToBody;

        private Matrix<double> Tsb;
        private Matrix<double> Tbs;

        private Vector<double> sensorOriginLocalLevel;

        private bool isInitialized = false;

        public SensorCartesian(BodyCartesian bodyCartesian, RotationSequence rotationSequence = RotationSequence.ZXY)
        {
            BodyCartesian = bodyCartesian;
            RotationSequence = rotationSequence;
            // Identity defaults make an unconfigured sensor coincide in orientation with the body.
            // The shared instance is safe here only because each field is later reassigned rather
            // than mutated in place.
            Rsb = Rbs = Rsm = Rms = Tsb = Tbs = Matrix<double>.Build.SparseIdentity(3);
            sensorToBody = Vector<double>.Build.Dense(3);
            sensorOriginLocalLevel = Vector<double>.Build.Dense(3);
        }

        public BodyCartesian BodyCartesian { get; }

        public RotationSequence RotationSequence { get; }

        public Geographic3D SensorOrigin { get; private set; }

        /// <summary>
        /// The SensorOrigin in the Local Level reference frame.
        /// </summary>
        public Engineering3D SensorOriginLocalLevel => sensorOriginLocalLevel.ToEngineering3D();


        /// <summary>
        /// Sets the mounting rotation Tsb, representing the relative rotation of the sensor from the body frame relying on mount rotation sensors to an rotation alignment.
        /// </summary>
        public SensorCartesian WithMountingSensorToBodyRotation(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            var xMatrix = Rotation.R1(xRotation);
            var yMatrix = Rotation.R2(yRotation);
            var zMatrix = Rotation.R3(zRotation);

            // A RotationSequence other than XYZ or ZXY leaves Tsb and Tbs unchanged.
            switch (RotationSequence)
            {
                case RotationSequence.XYZ:
                    Tsb = zMatrix * yMatrix * xMatrix;
                    break;
                case RotationSequence.ZXY:
                    Tsb = zMatrix * xMatrix * yMatrix;
                    break;
            }

            // Tbs is built as the reverse-order product of the negated-angle matrices, so it is
            // the inverse of Tsb without needing a matrix inversion.
            xMatrix = Rotation.R1(xRotation.Inverse());
            yMatrix = Rotation.R2(yRotation.Inverse());
            zMatrix = Rotation.R3(zRotation.Inverse());

            switch (RotationSequence)
            {
                case RotationSequence.XYZ:
                    Tbs = xMatrix * yMatrix * zMatrix;
                    break;
                case RotationSequence.ZXY:
                    Tbs = yMatrix * xMatrix * zMatrix;
                    break;
            }

            isInitialized = false;

            return this;
        }

        /// <summary>
        /// Sets the mounting rotation Tbs, representing the relative rotation of the sensor from the body frame relying on mount rotation sensors to an rotation alignment.
        /// </summary>
        public SensorCartesian WithMountingRotationBodyToSensor(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            return WithMountingSensorToBodyRotation(xRotation.Inverse(), yRotation.Inverse(), zRotation.Inverse());
        }

        /// <summary>
        /// Sets the sensor rotation Rsb, representing the relative rotation of the sensor from the body frame.
        /// </summary>
        public SensorCartesian WithSensorToBodyRotation(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            var xMatrix = Rotation.R1(xRotation);
            var yMatrix = Rotation.R2(yRotation);
            var zMatrix = Rotation.R3(zRotation);

            // The sensor rotation follows the body's sequence, whereas the mounting rotation
            // follows this sensor's own RotationSequence.
            switch (BodyCartesian.RotationSequence)
            {
                case RotationSequence.XYZ:
                    Rsb = zMatrix * yMatrix * xMatrix;
                    break;
                case RotationSequence.ZXY:
                    Rsb = zMatrix * xMatrix * yMatrix;
                    break;
            }

            xMatrix = Rotation.R1(xRotation.Inverse());
            yMatrix = Rotation.R2(yRotation.Inverse());
            zMatrix = Rotation.R3(zRotation.Inverse());

            switch (BodyCartesian.RotationSequence)
            {
                case RotationSequence.XYZ:
                    Rbs = xMatrix * yMatrix * zMatrix;
                    break;
                case RotationSequence.ZXY:
                    Rbs = yMatrix * xMatrix * zMatrix;
                    break;
            }

            isInitialized = false;

            return this;
        }

        /// <summary>
        /// Sets the sensor rotation Rbs, representing the relative rotation of the sensor from the body frame.
        /// </summary>
        public SensorCartesian WithBodyToSensorRotation(Angle xRotation, Angle yRotation, Angle zRotation)
        {
            return WithSensorToBodyRotation(xRotation.Inverse(), yRotation.Inverse(), zRotation.Inverse());
        }

        /// <summary>
        /// Measured distance between the sensor and the body frame, using the body frame to define the relative X, Y, Z offsets.
        /// </summary>
        public SensorCartesian WithSensorLeverArm(Engineering3D offset)
        {
            return WithSensorLeverArm(offset.X, offset.Y, offset.Z);
        }

        /// <summary>
        /// Measured distance between the sensor and the body frame, using the body frame to define the relative X, Y, Z offsets.
        /// </summary>
        public SensorCartesian WithSensorLeverArm(Length xOffset, Length yOffset, Length zOffset)
        {
            // The lever arm is expressed in the body frame and in metres. Init rotates it into the
            // local level frame through Rbm.
            sensorToBody = Vector<double>.Build.Dense(new[] { xOffset.Metres, yOffset.Metres, zOffset.Metres });
            isInitialized = false;

            return this;
        }


        /// <summary>
        /// Init must run after the BodyCartesian pose changes too. Only the With* setters reset
        /// isInitialized, so body updates are not detected automatically.
        /// </summary>
        public void Init()
        {

            // Rsm = Rbm*Rsb*Tsb, and Rms is built as its inverse in the reverse order. Changing
            // one product without the other breaks round trips.
            Rsm = BodyCartesian.Rbm.Multiply(Rsb.Multiply(Tsb));
            Rms = Tbs * Rbs * BodyCartesian.Rmb;
            
            var bodyToSensorRelLevel = BodyCartesian.Rbm.Multiply(sensorToBody);
            sensorOriginLocalLevel = BodyCartesian.BodyOriginLocalLevel.ToVector() + bodyToSensorRelLevel;
            SensorOrigin = BodyCartesian.LocalCartesian.Reverse(sensorOriginLocalLevel);
            isInitialized = true;
        }
        
        
        private Vector<double> ToSensor(Vector<double> localCartesian)
        {
            // The sensor origin is subtracted before rotating, because Rms maps directions, not
            // positions.
            var localLevel = localCartesian - sensorOriginLocalLevel;
            return Rms.Multiply(localLevel);
        }
        public Engineering3D ToSensor(Engineering3D value)
        {
            if (!isInitialized)
                Init();
            return ToSensor(value.ToVector()).ToEngineering3D();
        }

        public Engineering3D ToSensor(Geographic3D value)
        {
            if (!isInitialized)
                Init();
            var local = BodyCartesian.LocalCartesian.ForwardVector(value);
            return ToSensor(local).ToEngineering3D();
        }

        /// <summary>
        /// Transforms a vector from sensor frame to Local Level via transformation Rsm
        /// </summary>
        public Geographic3D ToGeographic3D(Engineering3D value)
        {
            if (!isInitialized)
                Init();
            var sensorToLocalLevel = Rsm.Multiply(value.ToVector());
            var result = sensorOriginLocalLevel + sensorToLocalLevel;
            return BodyCartesian.LocalCartesian.Reverse(result);
        }

        /// <summary>
        /// Transforms a vector from sensor frame to Mapping via transformation Rsm
        /// </summary>
        /// <param name="value">Vector in the sensor frame</param>
        /// <returns>Transformed vector in the mapping frame</returns>
        public Engineering3D ToSensorRelativeMapping(Engineering3D value)
        {
            if (!isInitialized)
                Init();
            return Rsm.Multiply(value.ToVector()).ToEngineering3D();
        }

        /// <summary>
        /// Runs Init first when a With* call has cleared isInitialized.
        /// </summary>
        public Matrix<double> BuildSensorToMappingRigidTransform()
        {
            if (!isInitialized)
                Init();
            var T = Matrix<double>.Build.DenseIdentity(4);

            T.SetSubMatrix(0, 0, Rsm);

            // SensorOriginLocalLevel converts the vector field that Init sets.
            T[0, 3] = SensorOriginLocalLevel.X.Metres;
            T[1, 3] = SensorOriginLocalLevel.Y.Metres;
            T[2, 3] = SensorOriginLocalLevel.Z.Metres;

            return T;
        }

        public Matrix<double> GetRotationSensorToMapping()
        {
            if (!isInitialized)
                Init();
            return Rsm;
        }

        public Quaternion GetMappingToSensorQuaternion()
        {
            if (!isInitialized)
                Init();
            return Rms.QuaternionFromRotationMatrix();
        }

        public Quaternion GetSensorToMappingQuaternion()
        {
            if (!isInitialized)
                Init();
            return Rsm.QuaternionFromRotationMatrix();
        }

        public RotationAngles GetMappingToSensorRotationAngles()
        {
            if (!isInitialized)
                Init();
            var q = Rms.QuaternionFromRotationMatrix();
            switch (BodyCartesian.RotationSequence)
            {
                case RotationSequence.XYZ:
                    // The Euler output order is reversed relative to the sequence name, so indices
                    // 2, 1, 0 map to X, Y, Z.
                    var xyz_euler_values = q.Quaternion2Euler(QuaternionExtensions.RotSeq.XYZ);
                    return new RotationAngles(
                        Angle.FromRadians(xyz_euler_values[2]),
                        Angle.FromRadians(xyz_euler_values[1]),
                        Angle.FromRadians(xyz_euler_values[0])
                    );
                case RotationSequence.ZXY:
                    var zxy_euler_values = q.Quaternion2Euler(QuaternionExtensions.RotSeq.YXZ);
                    return new RotationAngles(
                        Angle.FromRadians(zxy_euler_values[1]),
                        Angle.FromRadians(zxy_euler_values[2]),
                        Angle.FromRadians(zxy_euler_values[0])
                    );
                default:
                    // Thrown for any body sequence other than XYZ or ZXY.
                    throw new ArgumentOutOfRangeException();
            }
        }

        public RotationAngles GetSensorToMappingRotationAngles()
        {
            if (!isInitialized)
                Init();
            var q = Rsm.QuaternionFromRotationMatrix();
            switch (BodyCartesian.RotationSequence)
            {
                case RotationSequence.XYZ:
                    var xyz_euler_values = q.Quaternion2Euler(QuaternionExtensions.RotSeq.ZYX);
                    return new RotationAngles(
                        Angle.FromRadians(xyz_euler_values[0]),
                        Angle.FromRadians(xyz_euler_values[1]),
                        Angle.FromRadians(xyz_euler_values[2])
                    );
                case RotationSequence.ZXY:
                    // With ZXY the first Euler value is the Z angle, so it lands in ZRotation's
                    // slot only after swapping indices 0 and 1.
                    var zxy_euler_values = q.Quaternion2Euler(QuaternionExtensions.RotSeq.ZXY);
                    return new RotationAngles(
                        Angle.FromRadians(zxy_euler_values[1]),
                        Angle.FromRadians(zxy_euler_values[0]),
                        Angle.FromRadians(zxy_euler_values[2])
                    );
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
