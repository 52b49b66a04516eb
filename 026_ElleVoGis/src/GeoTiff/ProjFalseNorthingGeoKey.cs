/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the false northing.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjFalseNorthingGeoKey : ProjLinearParametersGeoKey
    {
        public const int GeoKey = 3083;

        public double FalseNorthing { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            FalseNorthing = (double) tiff.ReadKeyValue(key);
        }
    }
}
