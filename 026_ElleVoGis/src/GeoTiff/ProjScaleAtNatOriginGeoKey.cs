/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the scale at natural origin.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjScaleAtNatOriginGeoKey : ProjScalarParameters
    {
        public const int GeoKey = 3092;

        public double ProjScaleAtNatOrigin { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjScaleAtNatOrigin = (double) tiff.ReadKeyValue(key);
        }
    }
}
