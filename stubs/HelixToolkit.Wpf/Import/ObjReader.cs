// Stand-in for HelixToolkit.Wpf: reads Wavefront OBJ models (vertices, normals, texture coordinates, faces, groups and MTL materials).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Reads an OBJ model into a <see cref="Model3DGroup"/>: one <see cref="GeometryModel3D"/> for
    /// each group/material run of faces. Polygons are split into triangle fans. Materials come from
    /// the <c>mtllib</c> files found in <see cref="Directory"/> (diffuse colour <c>Kd</c>, opacity
    /// <c>d</c>/<c>Tr</c>, diffuse texture <c>map_Kd</c>); faces without one get
    /// <see cref="DefaultMaterial"/>.
    /// </summary>
    public class ObjReader
    {
        private readonly List<Point3D> points = new List<Point3D>();
        private readonly List<Vector3D> normals = new List<Vector3D>();
        private readonly List<Point> textureCoordinates = new List<Point>();
        private readonly Dictionary<string, Material> materials = new Dictionary<string, Material>(StringComparer.OrdinalIgnoreCase);

        private MeshGeometry3D currentMesh;
        private Material currentMaterial;
        private Model3DGroup result;

        public ObjReader()
        {
            DefaultMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Gray));
        }

        /// <summary>The material of faces that name no known material.</summary>
        public Material DefaultMaterial { get; set; }

        /// <summary>When true, lines that cannot be read are skipped; otherwise they throw.</summary>
        public bool IgnoreErrors { get; set; }

        /// <summary>The folder where material libraries and textures are looked up.</summary>
        public string Directory { get; set; }

        public Model3DGroup Read(Stream stream)
        {
            points.Clear();
            normals.Clear();
            textureCoordinates.Clear();
            materials.Clear();
            result = new Model3DGroup();
            currentMesh = null;
            currentMaterial = DefaultMaterial;

            using (var reader = new StreamReader(stream))
            {
                int lineNumber = 0;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    lineNumber++;
                    line = line.Trim();
                    if (line.Length == 0 || line[0] == '#')
                    {
                        continue;
                    }

                    // A trailing backslash continues the statement on the next line.
                    while (line.EndsWith("\\", StringComparison.Ordinal))
                    {
                        var next = reader.ReadLine();
                        lineNumber++;
                        line = line.Substring(0, line.Length - 1) + " " + (next ?? string.Empty).Trim();
                    }

                    try
                    {
                        ReadStatement(line);
                    }
                    catch (Exception ex) when (IgnoreErrors && !(ex is OutOfMemoryException))
                    {
                        // The faulty line is left out.
                    }
                    catch (Exception ex)
                    {
                        throw new FileFormatException(string.Format(CultureInfo.InvariantCulture, "Error reading OBJ line {0}: {1}", lineNumber, ex.Message), ex);
                    }
                }
            }

            return result;
        }

        private static double[] ParseNumbers(string values)
        {
            var fields = values.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            var numbers = new double[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                numbers[i] = double.Parse(fields[i], NumberStyles.Float, CultureInfo.InvariantCulture);
            }

            return numbers;
        }

        private void ReadStatement(string line)
        {
            int split = line.IndexOfAny(new[] { ' ', '\t' });
            string keyword = split < 0 ? line : line.Substring(0, split);
            string values = split < 0 ? string.Empty : line.Substring(split + 1).Trim();

            switch (keyword.ToLowerInvariant())
            {
                case "v":
                    {
                        var n = ParseNumbers(values);
                        points.Add(new Point3D(n[0], n[1], n[2]));
                        break;
                    }

                case "vn":
                    {
                        var n = ParseNumbers(values);
                        normals.Add(new Vector3D(n[0], n[1], n[2]));
                        break;
                    }

                case "vt":
                    {
                        var n = ParseNumbers(values);
                        // OBJ counts v upwards; WPF texture coordinates count downwards.
                        textureCoordinates.Add(new Point(n[0], n.Length > 1 ? 1 - n[1] : 0));
                        break;
                    }

                case "f":
                    AddFace(values);
                    break;

                case "g":
                case "o":
                    // A new group starts a new mesh with the current material.
                    currentMesh = null;
                    break;

                case "usemtl":
                    currentMaterial = materials.TryGetValue(values, out var material) ? material : DefaultMaterial;
                    currentMesh = null;
                    break;

                case "mtllib":
                    foreach (var file in values.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        LoadMaterialLibrary(file);
                    }

                    break;

                default:
                    // Smoothing groups, lines, points and free-form geometry are not shown.
                    break;
            }
        }

        private void AddFace(string values)
        {
            var corners = values.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (corners.Length < 3)
            {
                throw new FormatException("A face needs at least three vertices.");
            }

            if (currentMesh == null)
            {
                currentMesh = new MeshGeometry3D();
                result.Children.Add(new GeometryModel3D(currentMesh, currentMaterial) { BackMaterial = currentMaterial });
            }

            var mesh = currentMesh;
            int first = mesh.Positions.Count;
            bool hasTexture = true;
            bool hasNormal = true;
            var faceTextures = new List<Point>();
            var faceNormals = new List<Vector3D>();

            foreach (var corner in corners)
            {
                var parts = corner.Split('/');
                mesh.Positions.Add(points[ResolveIndex(parts[0], points.Count)]);

                if (parts.Length > 1 && parts[1].Length > 0)
                {
                    faceTextures.Add(textureCoordinates[ResolveIndex(parts[1], textureCoordinates.Count)]);
                }
                else
                {
                    hasTexture = false;
                }

                if (parts.Length > 2 && parts[2].Length > 0)
                {
                    faceNormals.Add(normals[ResolveIndex(parts[2], normals.Count)]);
                }
                else
                {
                    hasNormal = false;
                }
            }

            // Texture coordinates and normals are kept only while every face of the mesh has them.
            if (hasTexture && mesh.TextureCoordinates.Count == first)
            {
                foreach (var t in faceTextures)
                {
                    mesh.TextureCoordinates.Add(t);
                }
            }
            else
            {
                mesh.TextureCoordinates.Clear();
            }

            if (hasNormal && mesh.Normals.Count == first)
            {
                foreach (var n in faceNormals)
                {
                    mesh.Normals.Add(n);
                }
            }
            else
            {
                mesh.Normals.Clear();
            }

            for (int i = 1; i + 1 < corners.Length; i++)
            {
                mesh.TriangleIndices.Add(first);
                mesh.TriangleIndices.Add(first + i);
                mesh.TriangleIndices.Add(first + i + 1);
            }
        }

        /// <summary>OBJ indices count from 1; negative ones count back from the last element read.</summary>
        private static int ResolveIndex(string text, int count)
        {
            int index = int.Parse(text, NumberStyles.Integer, CultureInfo.InvariantCulture);
            int resolved = index < 0 ? count + index : index - 1;
            if (resolved < 0 || resolved >= count)
            {
                throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Index {0} is out of range.", index));
            }

            return resolved;
        }

        private void LoadMaterialLibrary(string file)
        {
            string path = Directory != null ? Path.Combine(Directory, file) : file;
            if (!File.Exists(path))
            {
                return;
            }

            string name = null;
            Color diffuse = Colors.White;
            double opacity = 1;
            string texture = null;

            void Flush()
            {
                if (name != null)
                {
                    materials[name] = CreateMaterial(diffuse, opacity, texture, Path.GetDirectoryName(path));
                }
            }

            foreach (var raw in File.ReadAllLines(path))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                int split = line.IndexOfAny(new[] { ' ', '\t' });
                string keyword = (split < 0 ? line : line.Substring(0, split)).ToLowerInvariant();
                string values = split < 0 ? string.Empty : line.Substring(split + 1).Trim();

                try
                {
                    switch (keyword)
                    {
                        case "newmtl":
                            Flush();
                            name = values;
                            diffuse = Colors.White;
                            opacity = 1;
                            texture = null;
                            break;
                        case "kd":
                            {
                                var n = ParseNumbers(values);
                                diffuse = Color.FromRgb(ToByte(n[0]), ToByte(n[1]), ToByte(n[2]));
                                break;
                            }

                        case "d":
                            opacity = ParseNumbers(values)[0];
                            break;
                        case "tr":
                            opacity = 1 - ParseNumbers(values)[0];
                            break;
                        case "map_kd":
                            texture = values;
                            break;
                    }
                }
                catch (Exception) when (IgnoreErrors)
                {
                    // The faulty line is left out.
                }
            }

            Flush();
        }

        private static byte ToByte(double value)
        {
            return (byte)Math.Round(Math.Max(0, Math.Min(1, value)) * 255);
        }

        private static Material CreateMaterial(Color diffuse, double opacity, string texture, string directory)
        {
            Brush brush = null;
            if (texture != null)
            {
                string texturePath = Path.Combine(directory ?? string.Empty, texture);
                if (File.Exists(texturePath))
                {
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.UriSource = new Uri(Path.GetFullPath(texturePath), UriKind.Absolute);
                    image.EndInit();
                    image.Freeze();
                    brush = new ImageBrush(image) { ViewportUnits = BrushMappingMode.Absolute, TileMode = TileMode.Tile };
                }
            }

            if (brush == null)
            {
                brush = new SolidColorBrush(diffuse);
            }

            brush.Opacity = opacity;
            return new DiffuseMaterial(brush);
        }
    }
}
