using HelixToolkit.Wpf.SharpDX;
using HelixToolkit.Wpf.SharpDX.Model;

namespace ElleVo.Maps3DX.Data.Models
{
    /// <summary>
    /// Turns mesh data into scene elements. Kept apart from MeshData so that the data class names
    /// no WPF element type.
    /// </summary>
    public static class MeshDataExtensions
    {
        /// <summary>
        /// A mesh element showing the geometry with the material and depth bias; the geometry is
        /// shared, not copied.
        /// </summary>
        public static MeshGeometryModel3D ToMeshGeometryModel3D(this MeshData meshData)
        {
            return new MeshGeometryModel3D
            {
                Geometry = meshData.Geometry,
                Material = ToMaterial(meshData.Material),
                DepthBias = meshData.DepthBias,
            };
        }

        /// <summary>
        /// Wraps a renderer-side material in the matching WPF material; kinds without a wrapper
        /// give null.
        /// </summary>
        private static Material ToMaterial(MaterialCore material)
        {
            switch (material)
            {
                case DiffuseMaterialCore diffuse:
                    return new DiffuseMaterial(diffuse);
                case PhongMaterialCore phong:
                    return new PhongMaterial(phong);
                case PBRMaterialCore pbr:
                    return new PBRMaterial(pbr);
                default:
                    return null;
            }
        }
    }
}
