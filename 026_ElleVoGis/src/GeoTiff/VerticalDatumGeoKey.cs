/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * ushort, as the vertical datum code.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class VerticalDatumGeoKey : GeoKey
    {
        public const int GeoKey = 4098;

        public ushort VerticalDatumCode { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            VerticalDatumCode = (ushort) tiff.ReadKeyValue(key);
        }
    }
}
