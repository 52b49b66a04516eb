// Stand-in for HelixToolkit.Wpf.SharpDX (a DirectX renderer): the Assimp model importer. No Assimp library is here, so Load finds no scene and returns null, as the library does when a file cannot be read.
using HelixToolkit.Wpf.SharpDX.Model;

namespace HelixToolkit.Wpf.SharpDX.Assimp
{
    public class Importer
    {
        public HelixToolkitScene Load(string filePath)
        {
            return null;
        }
    }
}
