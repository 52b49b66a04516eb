/*
 * Creates a CAD file loader for a file name, which can optionally be flagged as a relative path.
 */
namespace ElleVo.Common.Cad
{
    public interface ICadFileLoaderFactory
    {
        ICadFileLoader Create(string filename, bool isRelative = false);
    }
}
