/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the ellipsoid inverse flattening.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class EllipsoidInvFlatteningGeoKey : GeoKey
    {
        public const int GeoKey = 2059;

        public double EllipsoidInvFlattening { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            EllipsoidInvFlattening = (double) tiff.ReadKeyValue(key);
        }
    }
}
