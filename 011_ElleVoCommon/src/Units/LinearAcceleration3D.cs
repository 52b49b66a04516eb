using ElleVo.Common.Helpers;
using System.Linq;

namespace ElleVo.Common.Units
{
    /// <summary>
    /// 3D LinearAcceleration
    /// uses the aero std (NED) model
    /// X = North
    /// Y = East
    /// Z = Down
    /// static methods for commonly used units
    /// </summary>
    public class LinearAcceleration3D
    {
        /// <summary>
        /// LinearAcceleration
        /// ElleVo.Common.Units.LinearAcceleration
        /// </summary>
        private LinearAcceleration x;

        /// <summary>
        /// LinearAcceleration
        /// ElleVo.Common.Units.LinearAcceleration
        /// </summary>
        private LinearAcceleration y;

        /// <summary>
        /// LinearAcceleration
        /// ElleVo.Common.Units.LinearAcceleration
        /// </summary>
        private LinearAcceleration z;

        /// <summary>
        /// Creates a 3D linear acceleration from its components
        /// </summary>
        /// <param name="x">North component</param>
        /// <param name="y">East component</param>
        /// <param name="z">Down component</param>
        public LinearAcceleration3D(LinearAcceleration x, LinearAcceleration y, LinearAcceleration z)
        {
            // Components are stored as given; the vector has no setters after construction.
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public LinearAcceleration X
        {
            get { return x; }
        }

        public LinearAcceleration Y
        {
            get { return y; }
        }

        public LinearAcceleration Z
        {
            get { return z; }
        }

        /// <summary>
        /// Shared instances, read-only references.
        /// </summary>
        public static readonly LinearAcceleration3D Zero = new LinearAcceleration3D(LinearAcceleration.Zero, LinearAcceleration.Zero, LinearAcceleration.Zero);
        /// <summary>
        /// Every component Invalid, for a vector with no usable value.
        /// </summary>
        public static readonly LinearAcceleration3D Invalid = new LinearAcceleration3D(LinearAcceleration.Invalid, LinearAcceleration.Invalid, LinearAcceleration.Invalid);

        /// <summary>
        /// LinearAcceleration(g) of gravity by Z-axis in the World
        /// </summary>
        public static readonly LinearAcceleration3D LinearAccelGravityWorld = new LinearAcceleration3D(LinearAcceleration.FromMetresPerSecond2(0), LinearAcceleration.FromMetresPerSecond2(0), LinearAcceleration.FromMetresPerSecond2(9.806));


        /// <summary>
        /// Subtraction an LinearAcceleration3D object by another LinearAcceleration3D object
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static LinearAcceleration3D operator -(LinearAcceleration3D left, LinearAcceleration3D right)
        {
            // Component-wise; both operands must be non-null.
            return new LinearAcceleration3D(left.X - right.X, left.Y - right.Y, left.Z - right.Z);
        }

        /// <summary>
        /// Adding an LinearAcceleration3D object by another LinearAcceleration3D object
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static LinearAcceleration3D operator +(LinearAcceleration3D left, LinearAcceleration3D right)
        {
            return new LinearAcceleration3D(left.X + right.X, left.Y + right.Y, left.Z + right.Z);
        }

        /// <summary>
        /// Rotate a LinearAcceleration3D object
        /// </summary>
        /// <param name="yaw">Yaw</param>
        /// <param name="pitch">Pitch</param>
        /// <param name="roll">Roll</param>
        /// <returns>Translated LinearAcceleration3D</returns>
        public LinearAcceleration3D Rotate3D(Angle yaw, Angle pitch, Angle roll)
        {
            // An invalid angle is replaced by Angle.Empty, so one missing attitude value still
            // lets the other two rotate the vector.
            if (yaw.IsInvalid)
                yaw = Angle.Empty;
            if (pitch.IsInvalid)
                pitch = Angle.Empty;
            if (roll.IsInvalid)
                roll = Angle.Empty;

            // Rotation is done on the raw m/s² values, so the result is in m/s² regardless of the
            // input units.
            var originalvector = new System.Windows.Media.Media3D.Vector3D(this.X.MetresPerSecond2, this.Y.MetresPerSecond2, this.Z.MetresPerSecond2);
            // Angles are passed in roll, pitch, yaw order, unlike this method's own parameter
            // order.
            var matrix = Matrix3DHelpers.GetRotationMatrix(roll, pitch, yaw);
            // Transform the acceleration vector to align with the given attitude
            var rotatedvector = matrix.Transform(originalvector);
            // Builds a new vector; this instance is left unchanged.
            return new LinearAcceleration3D(LinearAcceleration.FromMetresPerSecond2(rotatedvector.X), LinearAcceleration.FromMetresPerSecond2(rotatedvector.Y), LinearAcceleration.FromMetresPerSecond2(rotatedvector.Z));
        }

        /// <summary>
        /// string of LinearAcceleration3D args
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return $"X:{x.ToString()}, Y:{y.ToString()}, Z:{z.ToString()}";
        }


    }
}
