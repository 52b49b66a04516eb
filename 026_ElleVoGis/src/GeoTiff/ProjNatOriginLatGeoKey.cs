/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the natural origin latitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjNatOriginLatGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3081;

        public double ProjNatOriginLat { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjNatOriginLat = (double) tiff.ReadKeyValue(key);
        }
    }
}
