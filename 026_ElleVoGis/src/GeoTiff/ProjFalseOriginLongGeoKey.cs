/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the false origin longitude.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjFalseOriginLongGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3084;

        public double ProjFalseOriginLong { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjFalseOriginLong = (double) tiff.ReadKeyValue(key);
        }
    }
}
