/*
 * Wraps one key-directory record. The constructor copies values[offset] through values[offset + 3]
 * into KeyId, TIFFTagLocation, Count and ValueOffset, so offset 4 reads indices 4 to 7.
 */
namespace ElleVo.Gis.GeoTiff
{
    internal class KeyEntry
    {
        #region Constructors

        public KeyEntry(ushort[] values, int offset)
        {
            KeyId = values[offset];
            TIFFTagLocation = values[offset + 1];
            Count = values[offset + 2];
            ValueOffset = values[offset + 3];
        }

        #endregion Constructors
        #region Public Properties

        public ushort KeyId { get; }

        public ushort TIFFTagLocation { get; }

        public ushort Count { get; }

        public ushort ValueOffset { get; }

        #endregion Public Properties
    }
}
