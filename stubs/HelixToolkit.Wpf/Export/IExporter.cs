// Stand-in for HelixToolkit.Wpf: a writer of 3D models to a stream.
using System.IO;
using System.Windows.Media.Media3D;

namespace HelixToolkit.Wpf
{
    public interface IExporter
    {
        /// <summary>Writes the model to the stream.</summary>
        void Export(Model3D model, Stream stream);
    }
}
