// Stand-in for HelixToolkit.Wpf: loads a model file by its extension (.obj, .stl).
using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Windows.Threading;

namespace HelixToolkit.Wpf
{
    /// <summary>
    /// Picks the reader by the file's extension: OBJ (with its materials looked up beside the file)
    /// and STL. Other formats are not read by this stand-in and throw
    /// <see cref="InvalidOperationException"/>.
    /// </summary>
    public class ModelImporter
    {
        public ModelImporter()
        {
            DefaultMaterial = new DiffuseMaterial(new SolidColorBrush(Colors.Blue));
        }

        /// <summary>The material of parts whose file names none.</summary>
        public Material DefaultMaterial { get; set; }

        /// <summary>
        /// Reads the model at path; with a dispatcher the model is built on that dispatcher's thread,
        /// and with freeze it is frozen so that any thread can use it.
        /// </summary>
        public Model3DGroup Load(string path, Dispatcher dispatcher = null, bool freeze = false)
        {
            if (path == null)
            {
                return null;
            }

            Model3DGroup Read()
            {
                Model3DGroup model;
                string extension = Path.GetExtension(path).ToLowerInvariant();
                using (var stream = File.OpenRead(path))
                {
                    switch (extension)
                    {
                        case ".obj":
                            model = new ObjReader { DefaultMaterial = DefaultMaterial, Directory = Path.GetDirectoryName(path) }.Read(stream);
                            break;
                        case ".stl":
                            model = new StLReader { DefaultMaterial = DefaultMaterial }.Read(stream);
                            break;
                        default:
                            throw new InvalidOperationException("File format not supported: " + extension);
                    }
                }

                if (freeze && model.CanFreeze)
                {
                    model.Freeze();
                }

                return model;
            }

            return dispatcher != null ? dispatcher.Invoke(Read) : Read();
        }
    }
}
