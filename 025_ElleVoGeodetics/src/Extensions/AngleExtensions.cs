/*
 * Converts azimuths between grid north and true north, and computes the geodesic bearing or the
 * full range and bearing between two geographic points, by handing the work to the shared Geodesy
 * instance. Heading conversions always use the working CRS. The point-to-point methods pick the
 * CRS that matches the start point's code, and fall back to the working CRS when that code is
 * None.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Linq;

namespace ElleVo.Geodetics.Extensions
{
    public static class AngleExtensions
    {
        public static Angle ToTrue(this Angle gridAzimuth, Geographic2D geographic2D)
        {
            return Geodesy.Instance.Working.GridToTrueHeading(gridAzimuth, geographic2D);
        }

        public static Angle ToGrid(this Angle trueAzimuth, Geographic2D geographic2D)
        {
            return Geodesy.Instance.Working.TrueToGridHeading(trueAzimuth, geographic2D);
        }

        public static Angle AzimuthTo(this Geographic2D start, Geographic2D end)
        {
            // Only the start point's CRS code decides which CRS solves the inverse problem; the
            // end point's code is never checked.
            var geog2DCrs = start.CrsCode != EpsgCrsType.None ? Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.Geog2DCrsCode == start.CrsCode) : Geodesy.Instance.Working;
            if(geog2DCrs == null)
            {
                throw new ArgumentException($"CRS with code {start.CrsCode} required but not found in project. Cannot compute Azimuth");
            }

            return geog2DCrs.Inverse(start, end).Bearing;
        }

        public static RangeBearing TrueRangeBearing(this Geographic2D start, Geographic2D end)
        {
            var geog2DCrs = start.CrsCode != EpsgCrsType.None ? Geodesy.Instance.Geographic2DSystems.FirstOrDefault(i => i.Geog2DCrsCode == start.CrsCode) : Geodesy.Instance.Working;
            if (geog2DCrs == null)
            {
                throw new ArgumentException($"CRS with code {start.CrsCode} required but not found in project. Cannot compute Azimuth");
            }

            return geog2DCrs.Inverse(start, end);
        }
    }
}
