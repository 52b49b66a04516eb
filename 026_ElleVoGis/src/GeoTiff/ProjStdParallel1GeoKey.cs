/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the first standard parallel.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjStdParallel1GeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3078;

        public double ProjStdParallel1 { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjStdParallel1 = (double) tiff.ReadKeyValue(key);
        }
    }
}
