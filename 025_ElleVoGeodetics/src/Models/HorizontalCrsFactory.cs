/*
 * Turns EPSG codes or records into model objects and looks up candidate transformations between
 * two CRSs. HorizontalCrsFactory chooses the concrete class from the record's kind text.
 * CoordinateOperationFactory resolves both codes to records in one database context. It then
 * passes them to a horizontal or a vertical search, which queries the EPSG coordinate operation
 * table in a new context of its own and returns the matches as a list.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    #region Crs Classes

    /// <summary>
    /// Factory Class for Horizontal Crs's
    /// </summary>
    public static class HorizontalCrsFactory
    {
        /// <Summary>
        /// Convert an EPSG CRS Code into a Horizontal Crs Object
        /// </Summary>
        public static HorizontalCrs Create(int crsCode)
        {
            return Create(CoordinateReferenceSystem.Create(crsCode));
        }

        /// <Summary>
        /// Convert an EPSG CoordinateReferenceSystem into a Horizontal Crs Object
        /// </Summary>
        public static HorizontalCrs Create(CoordinateReferenceSystem crs)
        {
            // Only the exact kind strings "projected" and "geographic 2D" are handled. Any other
            // kind, such as geocentric or vertical, falls through to ArgumentOutOfRangeException.
            switch (crs.coord_ref_sys_kind)
            {
                case "projected":
                {
                    return new ProjectedCrs(crs);
                }
                case "geographic 2D":
                {
                    return new Geographic2DCrs(crs);
                }
            }

            throw new ArgumentOutOfRangeException();
        }
    }

    public static class CoordinateOperationFactory
    {
        public static IList<epsg_coordoperation> FindTransformOperations(int fromCrsCode, int toCrsCode,
            bool isVertical = false)
        {
            using var ctx = EPSGContextFactory.EpsgContext();
            // First throws InvalidOperationException when no CRS has the given code. The area is
            // loaded with the record because the horizontal search reads it.
            var fromCoordRefSys = ctx.epsg_coordinatereferencesystems.Include(i => i.epsg_area)
                .First(i => i.coord_ref_sys_code == fromCrsCode);
            var toCoordRefSys = ctx.epsg_coordinatereferencesystems.Include(i => i.epsg_area)
                .First(i => i.coord_ref_sys_code == toCrsCode);

            // isVertical chooses which search runs. The chosen search checks both kinds and throws
            // ArgumentException when they do not fit.
            return isVertical
                ? FindVerticalTransformOperations(fromCoordRefSys, toCoordRefSys)
                : FindTransformOperations(fromCoordRefSys, toCoordRefSys);
        }

        public static IList<epsg_coordoperation> FindTransformOperations(epsg_coordinatereferencesystem sourceGeo2DCrs,
            epsg_coordinatereferencesystem targetGeo2DCrs)
        {
            // Both ends must be geographic 2D or geocentric, and any other kind throws before a
            // query runs.
            if (!(sourceGeo2DCrs.coord_ref_sys_kind == "geographic 2D" ||
                  sourceGeo2DCrs.coord_ref_sys_kind == "geocentric"))
            {
                throw new ArgumentException("Source CSR is not of type geographic 2D");
            }

            if (!(targetGeo2DCrs.coord_ref_sys_kind == "geographic 2D" ||
                  targetGeo2DCrs.coord_ref_sys_kind == "geocentric"))
            {
                throw new ArgumentException("Target CSR is not of type geographic 2D");
            }

            using var ctx = EPSGContextFactory.EpsgContext();
            // Operations are searched only when the two areas of use overlap. Areas that do not
            // overlap give an empty list, not null.
            if (sourceGeo2DCrs.epsg_area.Rect.IntersectsWith(targetGeo2DCrs.epsg_area.Rect))
            {
                // Matches only non-deprecated transformations and concatenated operations whose
                // source and target codes equal the two CRSs in this direction. An operation
                // defined from the target to the source is not returned.
                var operations = ctx.epsg_coordoperations.Include(i => i.epsg_area).Where(co =>
                        co.deprecated == false &&
                        co.source_crs_code == sourceGeo2DCrs.coord_ref_sys_code &&
                        co.target_crs_code == targetGeo2DCrs.coord_ref_sys_code &&
                        (co.coord_op_type == "transformation" || co.coord_op_type == "concatenated operation"))
                    .ToList();
                return operations;
            }

            return new List<epsg_coordoperation>();
        }

        public static IList<epsg_coordoperation> FindVerticalTransformOperations(
            epsg_coordinatereferencesystem sourceVerticalCrs, epsg_coordinatereferencesystem targetVerticalCrs)
        {
            if (sourceVerticalCrs.coord_ref_sys_kind != "vertical")
            {
                throw new ArgumentException("Source CSR is not of type vertical");
            }

            if (targetVerticalCrs.coord_ref_sys_kind != "vertical")
            {
                throw new ArgumentException("Target CSR is not of type vertical");
            }

            // Unlike the horizontal search, this one makes no area-of-use check, but it applies
            // the same one-direction filter.
            using var ctx = EPSGContextFactory.EpsgContext();
            var operations = ctx.epsg_coordoperations.Include(i => i.epsg_area).Where(co =>
                    co.deprecated == false &&
                    co.source_crs_code == sourceVerticalCrs.coord_ref_sys_code &&
                    co.target_crs_code == targetVerticalCrs.coord_ref_sys_code &&
                    (co.coord_op_type == "transformation" || co.coord_op_type == "concatenated operation"))
                .ToList();

            return operations;
        }
    }

    #endregion
}
