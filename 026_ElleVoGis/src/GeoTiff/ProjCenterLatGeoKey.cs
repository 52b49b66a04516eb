/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the projection center latitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjCenterLatGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3089;

        public double ProjCenterLat { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjCenterLat = (double) tiff.ReadKeyValue(key);
        }
    }
}
