// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): MeshGeometry3D, a triangle mesh held as real data.
using System.Collections.Generic;
using global::SharpDX;

namespace HelixToolkit.Wpf.SharpDX
{
    /// <summary>
    /// A triangle mesh: positions, triangle indices (three a triangle), per-vertex normals and
    /// texture coordinates.
    /// </summary>
    public class MeshGeometry3D : Geometry3D
    {
        private Vector3Collection normals;
        private Vector2Collection textureCoordinates;
        private Vector3Collection tangents;
        private Vector3Collection biTangents;

        /// <summary>The triangle indices; the same list as Indices.</summary>
        public IntCollection TriangleIndices
        {
            get { return Indices; }
            set { Indices = value; }
        }

        public Vector3Collection Normals
        {
            get { return normals; }
            set { Set(ref normals, value); }
        }

        public Vector2Collection TextureCoordinates
        {
            get { return textureCoordinates; }
            set { Set(ref textureCoordinates, value); }
        }

        public Vector3Collection Tangents
        {
            get { return tangents; }
            set { Set(ref tangents, value); }
        }

        public Vector3Collection BiTangents
        {
            get { return biTangents; }
            set { Set(ref biTangents, value); }
        }
    }
}
