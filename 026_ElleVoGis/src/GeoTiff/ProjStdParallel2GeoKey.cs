/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the second standard parallel.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjStdParallel2GeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3079;

        public double ProjStdParallel2 { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjStdParallel2 = (double) tiff.ReadKeyValue(key);
        }
    }
}
