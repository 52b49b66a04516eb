/*
 * Stores the prime meridian longitude for key 2061. The double cast only succeeds when the entry
 * has a count of one and lives in the double parameters.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class PrimeMeridianLongitudeGeoKey : GeoKey
    {
        #region Public Constants

        public const int GeoKey = 2061;

        #endregion Public Constants
        #region Public Properties

        public double PrimeMeridianLongitude { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            PrimeMeridianLongitude = (double)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }
}
