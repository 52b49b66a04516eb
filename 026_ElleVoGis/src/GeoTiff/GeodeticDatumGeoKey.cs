/*
 * Stores the geodetic datum code for key 2050. The cast unboxes a single ushort, so an entry that
 * ReadKeyValue turns into an array or a string throws.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class GeodeticDatumGeoKey : GeoKey
    {
        #region Public Constants

        public const int GeoKey = 2050;

        #endregion Public Constants
        #region Public Properties

        public ushort GeodeticDatumCode { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            GeodeticDatumCode = (ushort)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }
}
