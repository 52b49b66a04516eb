/*
 * Composes 4×4 homogeneous pose matrices by appending a translation or an axis-rotation step, and
 * reads Euler angles back out of a pose. Each step is multiplied on the right of the current
 * state, so offsets and turns are taken in the current frame's axes. GetPoseRotationAngles goes
 * through QuaternionExtensions to get its angles.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.MathEx
{
    public static class RigidTransform
    {
        public static Matrix<double> TranslateFrame(this Matrix<double> initialState, Length x, Length y, Length z)
        {
            var xform = Matrix<double>.Build.DenseIdentity(4);
            xform[0, 3] = x.Metres;
            xform[1, 3] = y.Metres;
            xform[2, 3] = z.Metres;

            // Right-multiplying makes the new position column equal to the state's rotation
            // applied to (x, y, z) plus its old position. Example: an identity state with x = 2 m
            // gives the column (2, 0, 0, 1).
            return initialState * xform;
        }

        public static Matrix<double> TranslateFrame(this Matrix<double> initialState, Engineering3D leverArm)
        {
            return TranslateFrame(initialState, leverArm.X, leverArm.Y, leverArm.Z);
        }

        public static Matrix<double> RotateFrame(this Matrix<double> initialState, Angle xRotation,
            Angle yRotation, Angle zRotation, RotationSequence rotationSequence)
        {
            var r1 = PassiveRotation.R1(xRotation);
            var r2 = PassiveRotation.R2(yRotation);
            var r3 = PassiveRotation.R3(zRotation);
            Matrix<double> rot;
            // Rotation matrices are multiplied in the order the sequence names them, R1 for x, R2
            // for y and R3 for z; sequences other than these four throw.
            switch (rotationSequence)
            {
                case RotationSequence.ZXY:
                    rot = r3 * r1 * r2;
                    break;
                case RotationSequence.ZYX:
                    rot = r3 * r2 * r1;
                    break;
                case RotationSequence.XYZ:
                    rot = r1 * r2 * r3;
                    break;
                case RotationSequence.YXZ:
                    rot = r2 * r1 * r3;
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException();
            }

            var tform = Matrix<double>.Build.DenseIdentity(4);
            // The 3×3 rotation fills the top-left of an identity, leaving zero translation, so
            // only orientation changes.
            tform.SetSubMatrix(0, 0, rot);
            return initialState * tform;
        }

        public static RotationAngles GetPoseRotationAngles(this Matrix<double> pose, RotationSequence rotationSequence)
        {
            // Only the top-left 3×3 of the pose is read. Each case reorders the radian Euler array
            // from Quaternion2Euler into the argument order RotationAngles takes; the ZYX result
            // passes straight through.
            var q = pose.QuaternionFromRotationMatrix();
            switch (rotationSequence)
            {
                case RotationSequence.ZXY:
                    var e = q.Quaternion2Euler(QuaternionExtensions.RotSeq.ZXY); // roll,pitch,heading
                    return new RotationAngles(Angle.FromRadians(e[1]), Angle.FromRadians(e[0]), Angle.FromRadians(e[2]));
                    
                case RotationSequence.ZYX:
                    var e2 = q.Quaternion2Euler(QuaternionExtensions.RotSeq.ZYX); // heading,pitch,roll
                    return new RotationAngles(Angle.FromRadians(e2[0]), Angle.FromRadians(e2[1]),
                        Angle.FromRadians(e2[2]));

                case RotationSequence.YXZ:
                    var e3 = q.Quaternion2Euler(QuaternionExtensions.RotSeq.YXZ); // pitch,roll,heading
                    return new RotationAngles(Angle.FromRadians(e3[1]), Angle.FromRadians(e3[2]), Angle.FromRadians(e3[0]));

                case RotationSequence.XYZ:
                    var e4 = q.Quaternion2Euler(QuaternionExtensions.RotSeq.XYZ); // roll,pitch,heading
                    return new RotationAngles(Angle.FromRadians(e4[2]), Angle.FromRadians(e4[1]), Angle.FromRadians(e4[0]));

                default:
                    throw new System.ArgumentOutOfRangeException();
            }
        }
    }
}
