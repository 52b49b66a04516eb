/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the scale at center.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjScaleAtCenterGeoKey : ProjScalarParameters
    {
        public const int GeoKey = 3093;

        public double ProjScaleAtCenter { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjScaleAtCenter = (double)tiff.ReadKeyValue(key);
        }
    }
}
