using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.LinearAlgebra.Double;

namespace ElleVo.MathEx.PointClouds
{
    /// <summary>
    /// Model of a geometric shape, most easily described with a parameterized implicit function.
    /// </summary>
    public interface IManifold
    {
        /// <summary>
        /// A point of specified dimension.
        /// </summary>/// <param name="point"></param>
        /// <returns>The distance from this point to the nearest point on the surface.</returns>
        double DistanceToModel(Vector<double> point);

        /// <summary>
        /// Locus of points that represent a center of the shape (it could be the center of gravity, center of a circle, a point on a line or a plane.
        /// </summary>
        Vector<double> Center { get; }
    }
}
