/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the false origin easting.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjFalseOriginEastingGeoKey : ProjLinearParametersGeoKey
    {
        public const int GeoKey = 3086;

        public double FalseOriginEasting { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            FalseOriginEasting = (double) tiff.ReadKeyValue(key);
        }
    }
}
