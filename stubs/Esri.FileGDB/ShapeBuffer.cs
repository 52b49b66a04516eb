// Stand-in for Esri.FileGDB: ShapeBuffer, the geometry of a row (never produced here).
namespace Esri.FileGDB
{
    public class ShapeBuffer
    {
        internal ShapeBuffer()
        {
        }

        /// <summary>
        /// The geometry in Esri's extended shape buffer format (little-endian: shape type, then the
        /// shape record as in a shape file).
        /// </summary>
        public byte[] shapeBuffer;

        /// <summary>
        /// The number of bytes of shapeBuffer in use.
        /// </summary>
        public int inUseLength;
    }
}
