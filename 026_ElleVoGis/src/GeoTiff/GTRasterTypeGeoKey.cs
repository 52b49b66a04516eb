/*
 * Stores the raster type for key 1025, created by GeoKeyFactory. Read casts the object from
 * ReadKeyValue directly to GTRasterType, so the entry must yield one value, not an array.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class GTRasterTypeGeoKey : GeoKey
    {
        #region Public Constants

        public const int GeoKey = 1025;

        #endregion Public Constants
        #region Public Properties

        public GTRasterType GTRasterType { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            GTRasterType = (GTRasterType)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }
}
