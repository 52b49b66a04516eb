using HelixToolkit.Wpf.SharpDX.Model;
using MeshGeometry3D = HelixToolkit.Wpf.SharpDX.MeshGeometry3D;

namespace ElleVo.Maps3DX.Data.Models
{
    /// <summary>
    /// One mesh of a model with its material and depth bias; the geometry is kept as passed, not
    /// copied.
    /// </summary>
    public class MeshData
    {
        public MeshData(MeshGeometry3D geometry, MaterialCore material, int depthBias = 0)
        {
            Geometry = geometry;
            Material = material;
            DepthBias = depthBias;
        }

        public MeshGeometry3D Geometry { get; }

        public MaterialCore Material { get; }

        public int DepthBias { get; }
    }
}
