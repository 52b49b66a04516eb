/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the projection center northing.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjCenterNorthingGeoKey : ProjLinearParametersGeoKey
    {
        public const int GeoKey = 3091;

        public double ProjCenterNorthing { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjCenterNorthing = (double) tiff.ReadKeyValue(key);
        }
    }
}
