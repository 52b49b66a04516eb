// Stand-in for HelixToolkit.Wpf: reads STL models, ASCII or binary.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Reads an STL model (ASCII <c>solid ... facet ... endsolid</c> or binary: 80-byte header,
    /// triangle count, 50 bytes a triangle) into a <see cref="Model3DGroup"/> with one
    /// <see cref="GeometryModel3D"/> for each solid, using <see cref="DefaultMaterial"/>.
    /// </summary>
    public class StLReader
    {
        public StLReader()
        {
            DefaultMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Blue));
        }

        public Material DefaultMaterial { get; set; }

        public Model3DGroup Read(Stream stream)
        {
            // The whole file is read first so that its kind can be told from its size.
            byte[] data;
            using (var memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                data = memory.ToArray();
            }

            var group = new Model3DGroup();
            if (IsBinary(data))
            {
                ReadBinary(data, group);
            }
            else
            {
                ReadAscii(data, group);
            }

            return group;
        }

        /// <summary>
        /// Binary when the size is exactly what the triangle count in the header asks for; ASCII
        /// files start with "solid" but binary headers may too, so the size decides.
        /// </summary>
        private static bool IsBinary(byte[] data)
        {
            if (data.Length < 84)
            {
                return false;
            }

            long count = BitConverter.ToUInt32(data, 80);
            return 84 + count * 50 == data.Length;
        }

        private void ReadBinary(byte[] data, Model3DGroup group)
        {
            int count = (int)BitConverter.ToUInt32(data, 80);
            var mesh = new MeshGeometry3D();
            int offset = 84;
            for (int i = 0; i < count; i++)
            {
                // Each triangle: normal, three vertices (12 floats), then a 2-byte attribute.
                var normal = new Vector3D(BitConverter.ToSingle(data, offset), BitConverter.ToSingle(data, offset + 4), BitConverter.ToSingle(data, offset + 8));
                for (int v = 0; v < 3; v++)
                {
                    int p = offset + 12 + v * 12;
                    AddVertex(mesh, new Point3D(BitConverter.ToSingle(data, p), BitConverter.ToSingle(data, p + 4), BitConverter.ToSingle(data, p + 8)), normal);
                }

                offset += 50;
            }

            AddModel(group, mesh);
        }

        private void ReadAscii(byte[] data, Model3DGroup group)
        {
            MeshGeometry3D mesh = null;
            var normal = new Vector3D();
            using (var reader = new StringReader(Encoding.ASCII.GetString(data)))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length == 0)
                    {
                        continue;
                    }

                    switch (fields[0].ToLowerInvariant())
                    {
                        case "solid":
                            mesh = new MeshGeometry3D();
                            break;
                        case "facet":
                            // facet normal nx ny nz
                            normal = fields.Length >= 5 ? new Vector3D(Parse(fields[2]), Parse(fields[3]), Parse(fields[4])) : new Vector3D();
                            break;
                        case "vertex":
                            if (mesh == null)
                            {
                                mesh = new MeshGeometry3D();
                            }

                            AddVertex(mesh, new Point3D(Parse(fields[1]), Parse(fields[2]), Parse(fields[3])), normal);
                            break;
                        case "endsolid":
                            if (mesh != null)
                            {
                                AddModel(group, mesh);
                                mesh = null;
                            }

                            break;
                    }
                }
            }

            if (mesh != null)
            {
                AddModel(group, mesh);
            }
        }

        private static double Parse(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        private static void AddVertex(MeshGeometry3D mesh, Point3D point, Vector3D normal)
        {
            mesh.TriangleIndices.Add(mesh.Positions.Count);
            mesh.Positions.Add(point);
            mesh.Normals.Add(normal);
        }

        private void AddModel(Model3DGroup group, MeshGeometry3D mesh)
        {
            // A file without normals (all zero) lets WPF work them out from the triangles.
            bool hasNormals = false;
            foreach (var n in mesh.Normals)
            {
                if (n.LengthSquared > 0)
                {
                    hasNormals = true;
                    break;
                }
            }

            if (!hasNormals)
            {
                mesh.Normals = null;
            }

            group.Children.Add(new GeometryModel3D(mesh, DefaultMaterial) { BackMaterial = DefaultMaterial });
        }
    }
}
