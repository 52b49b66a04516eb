/*
 * Reads one GeoKey entry from an open Tiff through ReadKeyValue and stores the result, cast to
 * double, as the azimuth angle.
 */
using BitMiracle.LibTiff.Classic;

namespace ElleVo.Gis.GeoTiff
{
    internal class ProjAzimuthAngleGeoKey : AngularParametersGeoKey
    {
        public const int GeoKey = 3094;

        public double ProjAzimuthAngle { get; set; }

        public override void Read(KeyEntry key, Tiff tiff)
        {
            ProjAzimuthAngle = (double) tiff.ReadKeyValue(key);
        }
    }
}
