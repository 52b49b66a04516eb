/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the false origin latitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjFalseOriginLatGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3085;

        public double ProjFalseOriginLat { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjFalseOriginLat = (double) tiff.ReadKeyValue(key);
        }
    }
}
