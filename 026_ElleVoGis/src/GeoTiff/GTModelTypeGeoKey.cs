/*
 * Stores the model type for key 1024, created by GeoKeyFactory. Read casts the object from
 * ReadKeyValue straight to the GTModelType enum, so an entry that yields an array throws.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class GTModelTypeGeoKey : GeoKey
    {
        #region Public Constants

        public const int GeoKey = 1024;

        #endregion Public Constants
        #region Public Properties

        public GTModelType GTModelType { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            GTModelType = (GTModelType)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }
}
