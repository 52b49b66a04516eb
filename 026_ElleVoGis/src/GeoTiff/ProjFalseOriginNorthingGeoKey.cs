/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the false origin northing.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjFalseOriginNorthingGeoKey : ProjLinearParametersGeoKey
    {
        public const int GeoKey = 3087;

        public double FalseOriginNorthing { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            FalseOriginNorthing = (double) tiff.ReadKeyValue(key);
        }
    }
}
