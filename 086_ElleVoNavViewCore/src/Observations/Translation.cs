using MathNet.Numerics.LinearAlgebra;

namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The offset part of a <see cref="RigidBodyTransform"/>: X, Y and Z in metres in the reference frame.
    /// </summary>
    public class Translation
    {
        /// <summary>
        /// Shared instance with no offset. Callers compare against it by reference, as with
        /// <see cref="Quaternion.Identity"/>.
        /// </summary>
        public static Translation Zero = new Translation(0.0, 0.0, 0.0);

        public Translation(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; private set; }
        public double Y { get; private set; }
        public double Z { get; private set; }

        /// <summary>
        /// The offset as a column vector (X, Y, Z), to add to a rotated point.
        /// </summary>
        public Vector<double> Vector => Vector<double>.Build.DenseOfArray(new[] { X, Y, Z });
    }
}
