/*
 * Stores the ellipsoid code for key 2056 once GeoKeyFactory creates and reads it. The unboxing
 * cast needs ReadKeyValue to return one ushort, such as an inline short value.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class EllipsoidGeoKey : GeoKey
    {
        #region Public Constants

        public const int GeoKey = 2056;

        #endregion Public Constants
        #region Public Properties

        public ushort EllipsoidCode { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            EllipsoidCode = (ushort)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }
}
