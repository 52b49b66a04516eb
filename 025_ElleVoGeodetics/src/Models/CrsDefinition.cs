/*
 * Wraps a CoordinateReferenceSystem record and turns raw x, y and z doubles into typed coordinates
 * that carry the CRS code. The abstract base reads the record's code, kind, name, source,
 * coordinate system and datum. Each subclass checks the kind string in its private constructor and
 * converts values in its ToCoordinate, using the unit code of each axis by its position in
 * CoordAxisList. Instances are made only through the static Create methods. These return null for
 * a null record and throw ArgumentException when the kind doesn't match.
 */
using System;
using ElleVo.Common.Coordinates;

namespace ElleVo.Geodetics.Models
{
    public abstract class CrsDefinition
    {
        /// <summary>
        /// Set once in the base constructor and read by every subclass; all the public properties
        /// below read through to it.
        /// </summary>
        protected readonly CoordinateReferenceSystem Crs;

        protected CrsDefinition(CoordinateReferenceSystem crs)
        {
            Crs = crs;
        }

        public int CoordRefSysCode => Crs.coord_ref_sys_code;

        public string CoordRefSysKind => Crs.coord_ref_sys_kind;

        public string CoordRefSysName => Crs.coord_ref_sys_name;

        public string InformationSource => Crs.information_source;

        public CoordinateSystem CoordinateSystem => Crs.CoordinateSystem;

        /// <summary>
        /// The as cast returns null when the datum is not a GeodeticDatum, so callers must check
        /// for null.
        /// </summary>
        public GeodeticDatum GeodeticDatum => Crs.Datum as GeodeticDatum;

        /// <summary>
        /// x and y are raw numbers in the units of the CRS axes, and z may be null; how each value
        /// is read depends on the subclass.
        /// </summary>
        public abstract Coordinate ToCoordinate(double x, double y, double? z);
    }

    public class ProjectedCrsDefinition : CrsDefinition
    {
        public static ProjectedCrsDefinition Create(CoordinateReferenceSystem crs)
        {
            // The null check comes first because the constructor reads crs.coord_ref_sys_kind,
            // which would throw NullReferenceException on a null record.
            return crs != null ? new ProjectedCrsDefinition(crs) : null;
        }

        private ProjectedCrsDefinition(CoordinateReferenceSystem crs)
            : base(crs)
        {
            // The comparison is exact and case-sensitive, so a kind such as "Projected" is
            // rejected.
            if (crs.coord_ref_sys_kind != "projected")
            {
                throw new ArgumentException("Input CRS is not of type projected");
            }
        }

        public override Coordinate ToCoordinate(double x, double y, double? z)
        {
            // x is converted with axis 0's unit and y with axis 1's unit; z is ignored.
            return new Projected2D
                    (
                        Common.Units.Length.FromEpsgUom(x, Crs.CoordinateSystem.CoordAxisList[0].UomCode),
                        Common.Units.Length.FromEpsgUom(y, Crs.CoordinateSystem.CoordAxisList[1].UomCode)
                    ) { CrsCode = Crs.coord_ref_sys_code };
        }
    }

    public class Geographic2DCrsDefinition : CrsDefinition
    {
        public static Geographic2DCrsDefinition Create(CoordinateReferenceSystem crs)
        {
            return crs != null ? new Geographic2DCrsDefinition(crs) : null;
        }

        private Geographic2DCrsDefinition(CoordinateReferenceSystem crs)
            : base(crs)
        {
            if (crs.coord_ref_sys_kind != "geographic 2D")
            {
                throw new ArgumentException("Input CRS is not of type geographic 2D");
            }
        }

        public override Coordinate ToCoordinate(double x, double y, double? z)
        {
            // x is read as longitude and y as latitude, but Geographic2D takes latitude first,
            // which is why the order is swapped below.
            var lon = Common.Units.Longitude.FromEpsgUom(x, Crs.CoordinateSystem.CoordAxisList[0].UomCode);
            var lat = Common.Units.Latitude.FromEpsgUom(y, Crs.CoordinateSystem.CoordAxisList[1].UomCode);

            return new Geographic2D(lat, lon) { CrsCode = Crs.coord_ref_sys_code };
        }
    }

    public class Geographic3DCrsDefinition : CrsDefinition
    {
        public static Geographic3DCrsDefinition Create(CoordinateReferenceSystem crs)
        {
            return crs != null ? new Geographic3DCrsDefinition(crs) : null;
        }

        private Geographic3DCrsDefinition(CoordinateReferenceSystem crs)
            : base(crs)
        {
            if (crs.coord_ref_sys_kind != "geographic 3D")
            {
                throw new ArgumentException("Input CRS is not of type geographic 3D");
            }
        }

        public override Coordinate ToCoordinate(double x, double y, double? z)
        {
            var lon = Common.Units.Longitude.FromEpsgUom(x, Crs.CoordinateSystem.CoordAxisList[0].UomCode);
            var lat = Common.Units.Latitude.FromEpsgUom(y, Crs.CoordinateSystem.CoordAxisList[1].UomCode);
            // A null z becomes 0 through GetValueOrDefault and is converted with axis 2's unit, so
            // the coordinate system needs at least three axes.
            var h = Common.Units.Length.FromEpsgUom(z.GetValueOrDefault(), Crs.CoordinateSystem.CoordAxisList[2].UomCode);

            return new Geographic3D(lat, lon, h) { CrsCode = Crs.coord_ref_sys_code };
        }
    }

    public class GeocentricCrsDefinition : CrsDefinition
    {
        public static GeocentricCrsDefinition Create(CoordinateReferenceSystem crs)
        {
            return crs != null ? new GeocentricCrsDefinition(crs) : null;
        }

        private GeocentricCrsDefinition(CoordinateReferenceSystem crs)
            : base(crs)
        {
            if (crs.coord_ref_sys_kind != "geocentric")
            {
                throw new ArgumentException("Input CRS is not of type geocentric");
            }
        }

        public override Coordinate ToCoordinate(double x, double y, double? z)
        {
            // x, y and z are all converted with axis 2's unit code, and a null z becomes 0.
            var geoL = Common.Units.Length.FromEpsgUom(x, Crs.CoordinateSystem.CoordAxisList[2].UomCode);
            var geoP = Common.Units.Length.FromEpsgUom(y, Crs.CoordinateSystem.CoordAxisList[2].UomCode);
            var geoH = Common.Units.Length.FromEpsgUom(z.GetValueOrDefault(), Crs.CoordinateSystem.CoordAxisList[2].UomCode);

            return new Geocentric(geoL, geoP, geoH) { CrsCode = Crs.coord_ref_sys_code };
        }
    }
}
