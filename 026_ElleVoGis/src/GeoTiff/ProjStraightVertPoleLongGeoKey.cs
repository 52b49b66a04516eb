/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the straight vertical pole longitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjStraightVertPoleLongGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3095;

        public double ProjStraightVertPoleLong { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjStraightVertPoleLong = (double) tiff.ReadKeyValue(key);
        }
    }
}
