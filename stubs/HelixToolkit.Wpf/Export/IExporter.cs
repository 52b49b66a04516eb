// Stand-in for HelixToolkit.Wpf: a writer of 3D models to a stream.
namespace HelixToolkit.Wpf
{
    public interface IExporter
    {
    }
}
