/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the ellipsoid semi-minor axis.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class EllipsoidSemiMinorAxisGeoKey : GeoKey
    {
        public const int GeoKey = 2058;

        public double EllipsoidSemiMinorAxis { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            EllipsoidSemiMinorAxis = (double) tiff.ReadKeyValue(key);
        }
    }
}
