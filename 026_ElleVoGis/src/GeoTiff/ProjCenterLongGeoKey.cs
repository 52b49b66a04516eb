/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the projection center longitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjCenterLongGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3088;

        public double ProjCenterLong { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjCenterLong = (double)tiff.ReadKeyValue(key);
        }
    }
}
