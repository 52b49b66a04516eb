/*
 * Reads unit-of-measure codes for five GeoKey IDs. Subclasses only carry their ID for
 * GeoKeyFactory. The shared Read unboxes one ushort and widens it into the int UomCode.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal abstract class UnitsGeoKey : GeoKey
    {
        #region Public Properties

        public int UomCode { get; set; }

        #endregion Public Properties
        #region Methods

        public override void Read(KeyEntry key, Tiff tiff)
        {
            // The cast has to be to ushort, not int, because the boxed value is a ushort and
            // unboxing needs the exact type.
            UomCode = (ushort)tiff.ReadKeyValue(key);
        }

        #endregion Methods
    }

    internal class GeogAngularUnitsGeoKey : UnitsGeoKey
    {
        public const int GeoKey = 2054;
    }

    internal class GeogAzimuthUnitsGeoKey : UnitsGeoKey
    {
        public const int GeoKey = 2060;
    }

    internal class GeogLinearUnitsGeoKey : UnitsGeoKey
    {
        public const int GeoKey = 2052;
    }

    internal class ProjLinearUnitsGeoKey : UnitsGeoKey
    {
        public const int GeoKey = 3076;
    }

    internal class VerticalUnitsGeoKey : UnitsGeoKey
    {
        public const int GeoKey = 4099;
    }
}
