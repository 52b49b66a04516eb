/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the natural origin longitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjNatOriginLongGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3080;

        public double ProjNatOriginLong { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjNatOriginLong = (double) tiff.ReadKeyValue(key);
        }
    }
}
