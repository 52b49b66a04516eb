/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * ushort, as the projection method code.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjectionMethodGeoKey : GeoKey
    {
        public const int GeoKey = 3075;

        public ushort ProjectionMethodCode { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjectionMethodCode = (ushort) tiff.ReadKeyValue(key);
        }
    }
}
