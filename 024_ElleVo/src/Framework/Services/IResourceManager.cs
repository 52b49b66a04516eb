using System.IO;
using System.Windows.Media.Imaging;

namespace ElleVo.Framework.Services
{
    /// <summary>
    /// Reads resources (streams and bitmaps) packed into the program's assemblies.
    /// </summary>
    public interface IResourceManager
    {
        Stream GetStream(string relativeUri, string assemblyName);

        BitmapImage GetBitmap(string relativeUri, string assemblyName);

        BitmapImage GetBitmap(string relativeUri);
    }
}
