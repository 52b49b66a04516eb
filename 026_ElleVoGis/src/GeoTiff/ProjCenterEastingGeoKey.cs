/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the projection center easting.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjCenterEastingGeoKey : ProjLinearParametersGeoKey
    {
        public const int GeoKey = 3090;

        public double ProjCenterEasting { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjCenterEasting = (double)tiff.ReadKeyValue(key);
        }
    }
}
