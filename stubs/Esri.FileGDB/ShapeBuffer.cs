// Stand-in for Esri.FileGDB: ShapeBuffer, the geometry of a row (never produced here).
namespace Esri.FileGDB
{
    public class ShapeBuffer
    {
        internal ShapeBuffer()
        {
        }
    }
}
