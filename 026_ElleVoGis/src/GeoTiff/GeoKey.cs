using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    /// <summary>
    /// Base class for all GeoKeys.
    /// </summary>
    internal abstract class GeoKey
    {
        #region Methods

        /// <summary>
        /// Implementations fill their properties from the key entry, reading the tiff when the
        /// value is stored in another tag.
        /// </summary>
        public abstract void Read(KeyEntry key, Tiff tiff);

        #endregion Methods
    }
}
