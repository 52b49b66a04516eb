/*
 * Loads 3D model files into WPF Model3DGroup objects and turns them into the library's Model, a
 * read-only list of meshes. LoadModel calls LoadFixedModel, which parses .xaml files with
 * XamlReader and sends other files to HelixToolkit's importer, and then copies each top-level
 * GeometryModel3D into a scaled Mesh. The stream loaders handle XAML, OBJ and STL separately. Load
 * hands a path, a dispatcher and a freeze flag to the HelixToolkit importer. Most exceptions are
 * caught, and the caller gets an empty group or null instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;
using System.Xml;
using ElleVo.Common;
using ElleVo.Maps3D.Lib3D.Core;
using HelixToolkit.Wpf;

namespace ElleVo.Maps3D.Lib3D.Models
{
    public static class ModelImporter
    {
        public static Model LoadModel(string fileName, bool overrideColor = false)
        {
            // Uses yellow as the fallback color and a scale of 1.
            return LoadModel(fileName, Colors.Yellow, overrideColor);
        }

        public static Model LoadModel(string fileName, Color defaultColor, bool overRideColor, double scale = 1)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            Model3DGroup model;
            // This one material is both the importer's default and, when overRideColor is set, the
            // material for every mesh.
            var diffuseMaterial = new DiffuseMaterial(new SolidColorBrush(defaultColor));
            
            try
            {
                model = LoadFixedModel(fileName, diffuseMaterial);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine(e.Message);
                model = null;
            }

            // A missing file gives an empty group, not null, so it reaches the mesh count check
            // and is traced as a failure.
            if (model != null)
            {
                var meshes = new List<Core.Mesh>();
                var scaling = new ScaleTransform3D(scale, scale, scale);
                // Only direct GeometryModel3D children are converted, so meshes inside nested
                // groups are not included.
                foreach (var geometryModel in model.Children.OfType<GeometryModel3D>())
                {
                    // The cast needs MeshGeometry3D; any other geometry throws here, outside the
                    // try block.
                    var geometry = (MeshGeometry3D) geometryModel.Geometry;
                    geometry.TextureCoordinates?.Freeze();
                    var material = overRideColor ? diffuseMaterial : geometryModel.Material;
                    // Only positions and bounds are scaled. With scale 2, the point (1,0,3)
                    // becomes (2,0,6). Indices and normals pass through unchanged, and uniform
                    // scaling does not change normal directions.
                    var mesh =
                        new Mesh(new Point3DCollection(geometry.Positions.Select(p => scaling.Transform(p))), geometry.TriangleIndices, geometry.Normals, material,
                            scaling.TransformBounds(geometryModel.Bounds))
                        {
                            TextureCoordinates = geometry.TextureCoordinates
                        };
                    meshes.Add(mesh);
                }

                if (meshes.Count > 0)
                {
                    return new Model(new System.Collections.ObjectModel.ReadOnlyCollection<Mesh>(meshes));
                }
                System.Diagnostics.Trace.WriteLine("Failed to load 3D model file " + fileName);
                return null;

            }

            return null;
        }

        // to avoid the Trackball alpha bug - https://helixtoolkit.codeplex.com/workitem/13698
        public static Model3DGroup LoadFixedModel(string fileName, Material defaultMaterial = null)
        {
            var result = new Model3DGroup();
            try
            {
                if (string.IsNullOrWhiteSpace(fileName) || !File.Exists(fileName))
                    return result;

                // The check ignores case, so "Tower.XAML" is also read as XAML.
                if (Path.GetExtension(fileName).ToLowerInvariant() == ".xaml")
                {
                    using (var reader = XmlReader.Create(fileName))
                    {
                        // If the root element is not a Model3DGroup, this returns null rather than
                        // an empty group.
                        return XamlReader.Load(reader) as Model3DGroup;
                    }
                }
                else
                {
                    var modelImporter = new global::HelixToolkit.Wpf.ModelImporter();
                    // Without a material from the caller, the importer keeps its own default.
                    if (defaultMaterial != null)
                        modelImporter.DefaultMaterial = defaultMaterial;
                    return modelImporter.Load(fileName);
                }
            }
            catch (Exception)
            {
                // not much feedback to give to the user
            }
            return result;
        }
        public static Model3DGroup LoadFixedXamlModel(Stream stream)
        {
            var result = new Model3DGroup();
            try
            {
                // Disposing the StreamReader also closes the caller's stream.
                using (StreamReader sr = new StreamReader(stream))
                {
                    using (XmlReader reader = XmlReader.Create(sr))
                    {
                        result = XamlReader.Load(reader) as Model3DGroup;
                    }
                }
            }
            catch (Exception)
            {
            }
            return result;
        }
        public static Model3DGroup LoadFixedObjModel(Stream stream)
        {
            var result = new Model3DGroup();
            try
            {
                // IgnoreErrors lets a partly invalid file still load, and Directory is the folder
                // the reader uses for files the OBJ refers to.
                var reader = new ObjReader {DefaultMaterial = 
                    new DiffuseMaterial(new SolidColorBrush(System.Windows.Media.Colors.Yellow)), IgnoreErrors = true, Directory = Config.SharedDataProjectFolder};
                return reader.Read(stream);
            }
            catch (Exception)
            {
            }
            return result;
        }
        public static Model3DGroup LoadFixedStlModel(Stream stream)
        {
            var result = new Model3DGroup();
            try
            {
                var reader = new StLReader();
                return reader.Read(stream);
            }
            catch (Exception)
            {
            }
            return result;
        }
        public static Model3DGroup Load(string path, Dispatcher dispatcher = null, bool freeze = false)
        {
            var result = new Model3DGroup();
            try
            {
                var modelImporter = new global::HelixToolkit.Wpf.ModelImporter();
                // The dispatcher and freeze flag are passed on unchanged.
                return modelImporter.Load(path, dispatcher, freeze);
            }
            catch (Exception)
            {
            }
            return result;
        }
    }
}
