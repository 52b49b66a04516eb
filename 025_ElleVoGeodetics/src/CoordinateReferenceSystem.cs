/*
 * Builds coordinate reference system objects from EPSG database rows, or from scratch for
 * user-defined systems, and maps them back to plain EPSG rows. Create reads a row, copies it into
 * a new instance and then turns linked codes into objects: compound systems recurse into their
 * horizontal and vertical parts, while others get a coordinate system, a datum and, for projected
 * systems, a source geographic CRS and a projection operation. The Implemented flag records
 * whether the system ended up usable. User systems take codes from 40000 to 49999, and
 * GetNewUserCrsCode picks one of them.
 */
using System;
using System.Linq;
using ElleVo.EPSGModel;
using ElleVo.Geodetics.Conversions;
using ElleVo.Geodetics.Models;

namespace ElleVo.Geodetics
{
    public class CoordinateReferenceSystem : epsg_coordinatereferencesystem, ICoordinateReferenceSystem
    {
        // this is the complete static initialization of a CoordinateReferenceSystem
        public static CoordinateReferenceSystem Create(int crsCode)
        {
            // Opens a context for this lookup only and disposes it once the whole object graph,
            // including recursive lookups, has been built.
            using (var db = EPSGContextFactory.EpsgContext())
                return Create(db, crsCode);
        }

        /// <summary>
        /// Returns null when no CRS has this code; recursive calls for component and source systems
        /// reuse the same context.
        /// </summary>
        public static CoordinateReferenceSystem Create(EPSGEntities db, int crsCode)
        {
            var epsgCrs = db.epsg_coordinatereferencesystems.FirstOrDefault(c => c.coord_ref_sys_code == crsCode);
            CoordinateReferenceSystem crs = null;
            if (epsgCrs != null)
            {
                crs = new CoordinateReferenceSystem(epsgCrs);
                // this one is load recursive CoordinateReferenceSystem into itself
                if (crs.CoordinateReferenceSystemKind == EPSGModel.CoordinateReferenceSystemKind.Compound)
                {
                    // A compound system gets only its horizontal and vertical parts and returns
                    // here, with no coordinate system, datum or Implemented flag of its own; a
                    // null component code makes the int cast throw.
                    crs.HorizontalCoordRefSystem = Create(db, (int)crs.cmpd_horizcrs_code);
                    crs.VerticalCoordRefSystem = Create(db, (int)crs.cmpd_vertcrs_code);
                    return crs;
                }

                // Each linked code is resolved only when present, so a row without one leaves that
                // property null.
                if (crs.coord_sys_code != null)
                    crs.CoordinateSystem = CoordinateSystem.Create((int)crs.coord_sys_code);
                if (crs.datum_code != null)
                    crs.Datum = DatumFactory.Create((int)crs.datum_code);
                // Projected systems name a source geographic CRS, which is loaded recursively so
                // that its datum can supply the ellipsoid below.
                if (crs.source_geogcrs_code != null)
                {
                    crs.SourceGeogCoordRefSystem = Create(db, (int)crs.source_geogcrs_code);
                    if (crs.projection_conv_code != null)
                    {
                        crs.ProjectionCoordOp = CoordinateOperation.Create((int)crs.projection_conv_code);
                        // Only an implemented operation gets the source datum's ellipsoid attached
                        // and marks this CRS implemented; the source datum is expected to be a
                        // GeodeticDatum.
                        if (crs.ProjectionCoordOp.Implemented)
                        {
                            crs.ProjectionCoordOp.CoordOpMethod.Ellipsoid = (crs.SourceGeogCoordRefSystem.Datum as GeodeticDatum).Ellipsoid;
                            crs.Implemented = true;
                        }
                    }
                }

                // These kinds need no projection, so they count as implemented once the row is
                // found; any other kind stays unimplemented unless the projection branch above set
                // the flag.
                if (crs.coord_ref_sys_kind == "geographic 2D" || crs.coord_ref_sys_kind == "vertical" || crs.coord_ref_sys_kind == "geocentric")
                    crs.Implemented = true;
            }

            return crs;
        }

        public enum InitialCoordOpMethod
        {
            TransverseMercator,
            LambertTwoStandardParallels,
            VerticalOffset
        }


        /// <summary>
        /// Creates a projected CRS without reference to EPSG database.
        /// </summary>
        public CoordinateReferenceSystem(InitialCoordOpMethod initialCoordOpMethod, int coordRefSysCode = 40000)
        {
            // User systems default to 40000, the lowest code of the range that GetNewUserCrsCode
            // searches.
            coord_ref_sys_code = coordRefSysCode;
            coord_ref_sys_name = "New System";
            area_of_use_code = Area.WorldCode; // world
            datum_code = null;
            cmpd_horizcrs_code = null;                  // these are not defined for our case of a Projected coordinate system
            cmpd_vertcrs_code = null;                   // we don't have provisions for these either

            crs_scope = "User Scope";
            remarks = string.Empty;
            information_source = "User";
            data_source = "User";
            revision_date = DateTime.Now.Date;
            change_id = string.Empty;
            show_crs = true;
            deprecated = false;

            // A vertical system needs no source CRS or projection, so it returns once its
            // coordinate system is loaded, and Implemented stays false on this path.
            if (initialCoordOpMethod == InitialCoordOpMethod.VerticalOffset)
            {
                coord_ref_sys_kind = "vertical";
                coord_sys_code = 6499;                  // vertical, Axis orientation = up, Axis abbreviation = H
                datum_code = 5100;
                source_geogcrs_code = null;
                projection_conv_code = null;
                
using (EPSGContextFactory.EpsgContext())
                    CoordinateSystem = CoordinateSystem.Create((int)coord_sys_code);
                return;
            }

            // Every other method gives a projected system on an east-north coordinate system.
            coord_ref_sys_kind = "projected";
            coord_sys_code = 4400;                      // Axis abbreviation E,N, Orientation = East, North

using (var db = EPSGContextFactory.EpsgContext())
            {
                CoordinateSystem = CoordinateSystem.Create((int)coord_sys_code);
                // set up reference to geographic CRS that this projected CRS is based on
                source_geogcrs_code = GeodeticConstants.WGS84Geo2DCrsCode;            // 4326 <= WGS84, used here solely to get ellipsoid created
                // Create resolves this system's datum, whose ellipsoid is attached to the
                // projection method further down.
                SourceGeogCoordRefSystem = Create(db, (int)source_geogcrs_code);

                // The conversion takes the same code as the CRS itself and is built in code rather
                // than read from the database.
                projection_conv_code = coordRefSysCode;
                // VerticalOffset has already returned, so for the named enum values one of these
                // two branches always sets ProjectionCoordOp.
                if (initialCoordOpMethod == InitialCoordOpMethod.TransverseMercator)
                    ProjectionCoordOp = new CoordinateOperation(coordRefSysCode, new TransverseMercator(coordRefSysCode), this, SourceGeogCoordRefSystem, "conversion");
                else
                if (initialCoordOpMethod == InitialCoordOpMethod.LambertTwoStandardParallels)
                    ProjectionCoordOp = new CoordinateOperation(coordRefSysCode, new LambertTwoStandardParallels(coordRefSysCode), this, SourceGeogCoordRefSystem, "conversion");
                // When the operation is implemented it takes over the method's parameter list and
                // the source ellipsoid, and only then is this CRS marked implemented.
                if (ProjectionCoordOp.Implemented)
                {
                    var coordOpMethod = ProjectionCoordOp.CoordOpMethod;
                    ProjectionCoordOp.ParameterList = coordOpMethod.ParameterList;
                    coordOpMethod.Ellipsoid = (SourceGeogCoordRefSystem.Datum as GeodeticDatum).Ellipsoid;
                    Implemented = true;
                }
            }
        }

        /// <summary>
        /// Copies every column of an EPSG row plus its area reference; unlike Create it resolves
        /// none of the linked objects, so those properties stay null and Implemented stays false.
        /// </summary>
        public CoordinateReferenceSystem(epsg_coordinatereferencesystem other)
        {
            coord_ref_sys_code = other.coord_ref_sys_code;
            coord_ref_sys_name = other.coord_ref_sys_name;
            area_of_use_code = other.area_of_use_code;
            coord_ref_sys_kind = other.coord_ref_sys_kind;
            coord_sys_code = other.coord_sys_code;
            datum_code = other.datum_code;
            source_geogcrs_code = other.source_geogcrs_code;
            projection_conv_code = other.projection_conv_code;

            cmpd_horizcrs_code = other.cmpd_horizcrs_code;
            cmpd_vertcrs_code = other.cmpd_vertcrs_code;

            crs_scope = other.crs_scope;
            remarks = other.remarks;
            information_source = other.information_source;
            data_source = other.data_source;
            revision_date = other.revision_date;
            change_id = other.change_id;
            show_crs = other.show_crs;
            deprecated = other.deprecated;
            epsg_area = other.epsg_area;
        }

        public int Id => coord_ref_sys_code;

        public string CoordRefSysName => coord_ref_sys_name;
        public string CoordRefSysKind => coord_ref_sys_kind;

        public string InformationSource => information_source;

        /// <summary>
        /// Set true by Create or by the user constructor when the system was fully resolved;
        /// otherwise it keeps its default of false.
        /// </summary>
        public bool Implemented { get; set; }

        public CoordinateSystem CoordinateSystem { get; set; }
        public Datum Datum { get; set; }
        public CoordinateReferenceSystem SourceGeogCoordRefSystem { get; set; }
        public CoordinateOperation ProjectionCoordOp { get; set; }

        /// <summary>
        /// Filled only for compound systems, whose coordinate system, datum and projection stay
        /// null.
        /// </summary>
        public CoordinateReferenceSystem HorizontalCoordRefSystem { get; set; }
        public CoordinateReferenceSystem VerticalCoordRefSystem { get; set; }

        /// <summary>
        /// Builds a separate plain EPSG row from the current column values, without the area
        /// reference that the copy constructor carries over.
        /// </summary>
        public epsg_coordinatereferencesystem GetEpsgCoordinateReferenceSystem()
        {
            return new epsg_coordinatereferencesystem
            {
                coord_ref_sys_code = coord_ref_sys_code,
                coord_ref_sys_name = coord_ref_sys_name,
                area_of_use_code = area_of_use_code,
                coord_ref_sys_kind = coord_ref_sys_kind,
                coord_sys_code = coord_sys_code,
                datum_code = datum_code,
                source_geogcrs_code = source_geogcrs_code,
                projection_conv_code = projection_conv_code,
                cmpd_horizcrs_code = cmpd_horizcrs_code,
                cmpd_vertcrs_code = cmpd_vertcrs_code,
                crs_scope = crs_scope,
                remarks = remarks,
                information_source = information_source,
                data_source = data_source,
                revision_date = revision_date,
                change_id = change_id,
                show_crs = show_crs,
                deprecated = deprecated
            };
        }

        /// <summary>
        /// Overwrites the given row's columns in place, including its code, and likewise leaves its
        /// area reference untouched.
        /// </summary>
        public void UpdateEpsgCoordinateReferenceSystem(
            epsg_coordinatereferencesystem epsgCoordinateReferenceSystem)
        {
            epsgCoordinateReferenceSystem.coord_ref_sys_code = coord_ref_sys_code;
            epsgCoordinateReferenceSystem.coord_ref_sys_name = coord_ref_sys_name;
            epsgCoordinateReferenceSystem.area_of_use_code = area_of_use_code;
            epsgCoordinateReferenceSystem.coord_ref_sys_kind = coord_ref_sys_kind;
            epsgCoordinateReferenceSystem.coord_sys_code = coord_sys_code;
            epsgCoordinateReferenceSystem.datum_code = datum_code;
            epsgCoordinateReferenceSystem.source_geogcrs_code = source_geogcrs_code;

            epsgCoordinateReferenceSystem.projection_conv_code = projection_conv_code;

            epsgCoordinateReferenceSystem.cmpd_horizcrs_code = cmpd_horizcrs_code;
            epsgCoordinateReferenceSystem.cmpd_vertcrs_code = cmpd_vertcrs_code;

            epsgCoordinateReferenceSystem.crs_scope = crs_scope;
            epsgCoordinateReferenceSystem.remarks = remarks;
            epsgCoordinateReferenceSystem.information_source = information_source;
            epsgCoordinateReferenceSystem.data_source = data_source;
            epsgCoordinateReferenceSystem.revision_date = revision_date;
            epsgCoordinateReferenceSystem.change_id = change_id;
            epsgCoordinateReferenceSystem.show_crs = show_crs;
            epsgCoordinateReferenceSystem.deprecated = deprecated;
        }

        /// <summary>
        /// Picks a user CRS code by looking at the codes already used between 40000 and 49999.
        /// </summary>
        public static int GetNewUserCrsCode()
        {
            var newUserCrsCode = 40000;
            /*
                varying codes from 40000 to 49999

                in this database we have to analyze existing codes starting at 40000 for the lowest
                free spot up to 49999, and that will be it
            */
using (var epsgContext = EPSGContextFactory.EpsgContext())
            {
                // The query is deferred, so Any, Min, Max, Count and the loop below each run it
                // against the database again.
                var codes = epsgContext
                    .epsg_coordinatereferencesystems
                    .Where(c => c.coord_ref_sys_code >= 40000 && c.coord_ref_sys_code < 50000)
                    .Select(c => c.coord_ref_sys_code);
                // With no user codes in the range at all, 40000 is returned.
                if (codes.Any())
                {
                    var min = codes.Min();
                    var max = codes.Max();

                    // When 40000 itself is free it is returned. When the codes from 40000 have no
                    // gaps, the count equals the span: 40000, 40001 and 40002 give 40002 - 40000 +
                    // 1 == 3, so 40003 is returned.
                    if (min == 40000)
                        if (max - min + 1 == codes.Count())
                            newUserCrsCode = max + 1;
                        else
                            foreach (var code in codes)
                            {
                                // With a gap, the loop steps the candidate while each code matches
                                // it; for 40000, 40001 and 40003 returned in ascending order it
                                // stops at 40003 and yields 40002.
                                if (newUserCrsCode != code)
                                    break;
                                newUserCrsCode++;
                            }
                }
            }

            return newUserCrsCode;
        }
    }
}
