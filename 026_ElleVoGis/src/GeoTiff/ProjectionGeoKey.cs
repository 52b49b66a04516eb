/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * ushort, as the map projection code.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjectionGeoKey : GeoKey
    {
        public const int GeoKey = 3074;

        public ushort MapProjectionCode { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            MapProjectionCode = (ushort) tiff.ReadKeyValue(key);
        }
    }
}
