using HelixToolkit.Wpf;
using System.Windows.Media.Media3D;

namespace ElleVo.Maps3D.Models
{
    /// <summary>
    /// Class to generate MeshGeometry3D objects using Helix toolkit.
    /// </summary>
    public static class ArrowBuilder
    {
        #region 3D builder methods

        /// <summary>
        /// Builds an arrow MeshGeometry3D based on two points on a line.
        /// </summary>
        /// <param name="point1">Start point.</param>
        /// <param name="point2">End point.</param>
        /// <param name="diameter">Meters in diameter.</param>
        /// <param name="headLength">Arrow head length.</param>
        /// <param name="thetaDiv">Theta divisions, default 18.</param>
        /// <returns>MeshGeometry3D object.</returns>
        public static MeshGeometry3D Build(Point3D point1, Point3D point2, double diameter, double headLength, int thetaDiv = 18)
        {
            // Normals and texture coordinates are generated with the mesh.
            MeshBuilder builder = new MeshBuilder(true, true, false);
            // thetaDiv sets the number of segments around the shaft, so the default of 18 gives 20
            // degrees per segment.
            builder.AddArrow(point1, point2, diameter, headLength, thetaDiv);
            // The mesh is not frozen, so it stays editable and bound to the thread that created
            // it.
            MeshGeometry3D mesh = builder.ToMesh(false);
            return mesh;
        }
        #endregion
    }
}
