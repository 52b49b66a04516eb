// Stand-in for HelixToolkit.Wpf: writes a model as Wavefront OBJ (with an MTL material file when one is named).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Writes every mesh of a model (with the transforms of the model tree applied) as an OBJ
    /// group. When <see cref="MaterialsFile"/> is set, the OBJ refers to it (<c>mtllib</c>) and the
    /// materials (diffuse colour and opacity) are written to that file.
    /// </summary>
    public class ObjExporter : IExporter
    {
        /// <summary>The material library file written beside the OBJ, or null for none.</summary>
        public string MaterialsFile { get; set; }

        /// <summary>Whether vertex normals are written.</summary>
        public bool ExportNormals { get; set; }

        public void Export(Model3D model, Stream stream)
        {
            var materials = new List<Material>();
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            if (!string.IsNullOrEmpty(MaterialsFile))
            {
                writer.WriteLine("mtllib " + Path.GetFileName(MaterialsFile));
            }

            int vertexBase = 1;
            int textureBase = 1;
            int normalBase = 1;
            int groupNumber = 1;
            if (model != null)
            {
                WriteModel(writer, model, Matrix3D.Identity, materials, ref vertexBase, ref textureBase, ref normalBase, ref groupNumber);
            }

            // The stream stays open for the caller.
            writer.Flush();

            if (!string.IsNullOrEmpty(MaterialsFile))
            {
                WriteMaterials(materials);
            }
        }

        private static string Format(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static Color? GetDiffuseColor(Material material, out double opacity)
        {
            opacity = 1;
            switch (material)
            {
                case DiffuseMaterial diffuse when diffuse.Brush is SolidColorBrush brush:
                    opacity = brush.Opacity * brush.Color.A / 255.0;
                    return brush.Color;
                case MaterialGroup group:
                    foreach (var child in group.Children)
                    {
                        var color = GetDiffuseColor(child, out opacity);
                        if (color.HasValue)
                        {
                            return color;
                        }
                    }

                    break;
            }

            return null;
        }

        private void WriteModel(TextWriter writer, Model3D model, Matrix3D parent, List<Material> materials, ref int vertexBase, ref int textureBase, ref int normalBase, ref int groupNumber)
        {
            var transform = model.Transform != null ? model.Transform.Value * parent : parent;

            if (model is Model3DGroup group)
            {
                foreach (var child in group.Children)
                {
                    WriteModel(writer, child, transform, materials, ref vertexBase, ref textureBase, ref normalBase, ref groupNumber);
                }

                return;
            }

            if (!(model is GeometryModel3D geometryModel) || !(geometryModel.Geometry is MeshGeometry3D mesh) || mesh.Positions == null)
            {
                return;
            }

            writer.WriteLine("g group" + groupNumber++);
            if (!string.IsNullOrEmpty(MaterialsFile) && geometryModel.Material != null)
            {
                int index = materials.IndexOf(geometryModel.Material);
                if (index < 0)
                {
                    materials.Add(geometryModel.Material);
                    index = materials.Count - 1;
                }

                writer.WriteLine("usemtl mat" + (index + 1).ToString(CultureInfo.InvariantCulture));
            }

            foreach (var p in mesh.Positions)
            {
                var t = transform.Transform(p);
                writer.WriteLine("v " + Format(t.X) + " " + Format(t.Y) + " " + Format(t.Z));
            }

            bool hasTexture = mesh.TextureCoordinates != null && mesh.TextureCoordinates.Count == mesh.Positions.Count;
            if (hasTexture)
            {
                foreach (var uv in mesh.TextureCoordinates)
                {
                    // WPF counts v downwards; OBJ counts upwards.
                    writer.WriteLine("vt " + Format(uv.X) + " " + Format(1 - uv.Y));
                }
            }

            bool hasNormals = ExportNormals && mesh.Normals != null && mesh.Normals.Count == mesh.Positions.Count;
            if (hasNormals)
            {
                // Normals go through the inverse transpose, so that scaling keeps them perpendicular.
                var normalTransform = transform;
                normalTransform.OffsetX = normalTransform.OffsetY = normalTransform.OffsetZ = 0;
                if (normalTransform.HasInverse)
                {
                    normalTransform.Invert();
                    normalTransform = Transpose(normalTransform);
                }

                foreach (var n in mesh.Normals)
                {
                    var t = normalTransform.Transform(n);
                    if (t.LengthSquared > 0)
                    {
                        t.Normalize();
                    }

                    writer.WriteLine("vn " + Format(t.X) + " " + Format(t.Y) + " " + Format(t.Z));
                }
            }

            var indices = mesh.TriangleIndices;
            int count = indices != null && indices.Count > 0 ? indices.Count : mesh.Positions.Count;
            for (int i = 0; i + 2 < count; i += 3)
            {
                var face = new StringBuilder("f");
                for (int k = 0; k < 3; k++)
                {
                    int index = indices != null && indices.Count > 0 ? indices[i + k] : i + k;
                    face.Append(' ').Append((vertexBase + index).ToString(CultureInfo.InvariantCulture));
                    if (hasTexture || hasNormals)
                    {
                        face.Append('/');
                        if (hasTexture)
                        {
                            face.Append((textureBase + index).ToString(CultureInfo.InvariantCulture));
                        }

                        if (hasNormals)
                        {
                            face.Append('/').Append((normalBase + index).ToString(CultureInfo.InvariantCulture));
                        }
                    }
                }

                writer.WriteLine(face.ToString());
            }

            vertexBase += mesh.Positions.Count;
            if (hasTexture)
            {
                textureBase += mesh.Positions.Count;
            }

            if (hasNormals)
            {
                normalBase += mesh.Positions.Count;
            }
        }

        private static Matrix3D Transpose(Matrix3D m)
        {
            return new Matrix3D(
                m.M11, m.M21, m.M31, m.OffsetX,
                m.M12, m.M22, m.M32, m.OffsetY,
                m.M13, m.M23, m.M33, m.OffsetZ,
                m.M14, m.M24, m.M34, m.M44);
        }

        /// <summary>
        /// Each material gets only its first solid diffuse colour (Kd) and opacity (d), and a
        /// material with no solid diffuse brush gets a bare newmtl entry. HelixToolkit's exporter
        /// also writes specular terms and texture maps.
        /// </summary>
        private void WriteMaterials(List<Material> materials)
        {
            using (var writer = new StreamWriter(MaterialsFile, false, new UTF8Encoding(false)))
            {
                for (int i = 0; i < materials.Count; i++)
                {
                    writer.WriteLine("newmtl mat" + (i + 1).ToString(CultureInfo.InvariantCulture));
                    var color = GetDiffuseColor(materials[i], out double opacity);
                    if (color.HasValue)
                    {
                        var c = color.Value;
                        writer.WriteLine("Kd " + Format(c.R / 255.0) + " " + Format(c.G / 255.0) + " " + Format(c.B / 255.0));
                        writer.WriteLine("d " + Format(opacity));
                    }

                    writer.WriteLine();
                }
            }
        }
    }
}
