/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the false easting.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjFalseEastingGeoKey : ProjLinearParametersGeoKey
    {
        public const int GeoKey = 3082;

        public double FalseEasting { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            FalseEasting = (double) tiff.ReadKeyValue(key);
        }
    }
}
