/*
 * Relates EPSG CRS rows for concatenated operations. AreDerived tells whether two CRSs are linked
 * through a base geographic CRS, and GenericConversionsTo yields the extra steps needed to move
 * between the geographic 2D, geographic 3D and geocentric kinds. CoordinateOperation.Create calls
 * both when a concatenated step does not start or end exactly at the CRS the chain has reached.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics
{
    internal static class CrsExtensions
    {
        /// <summary>
        /// True when the codes match, or when either CRS's base geographic CRS, or that base's own
        /// base, has the other's code. The test is symmetric and looks at most two levels up. A
        /// missing base makes the ?. comparison null, which never equals an int code, so that check
        /// fails.
        /// </summary>
        public static bool AreDerived(this epsg_coordinatereferencesystem systemA, epsg_coordinatereferencesystem systemB)
        {
            if (systemB.coord_ref_sys_code == systemA.coord_ref_sys_code)
            {
                return true;
            }
            // Check if systemB derived from systemA
            if (systemB.source_geogcrs_code == systemA.coord_ref_sys_code)
            {
                return true;
            }
            if (systemB.epsg_coordinatereferencesystem_source_geogcrs?.source_geogcrs_code == systemA.coord_ref_sys_code)
            {
                return true;
            }

            // Check if systemA derived from systemB
            if (systemA.coord_ref_sys_code == systemB.coord_ref_sys_code)
            {
                return true;
            }
            if (systemA.source_geogcrs_code == systemB.coord_ref_sys_code)
            {
                return true;
            }
            if (systemA.epsg_coordinatereferencesystem_source_geogcrs?.source_geogcrs_code == systemB.coord_ref_sys_code)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lazy iterator: the operations are created only when the sequence is enumerated, and each
        /// CoordinateOperation.Create call opens its own database context. Each yielded step is a
        /// copy of operation 15593 or 15592 with its CRS codes overwritten to fit the pair at hand.
        /// Pairs of the same kind, and any kind not listed, yield nothing.
        /// </summary>
        public static IEnumerable<ConcatenatedOperation> GenericConversionsTo(this epsg_coordinatereferencesystem from,
            epsg_coordinatereferencesystem to, IEllipsoid ellipsoid)
        {
            switch (from.coord_ref_sys_kind)
            {
                case "geographic 2D":
                    switch (to.coord_ref_sys_kind)
                    {
                        case "geographic 2D":
                            yield break;

                        case "geographic 3D":
                        {
                            // In every branch, a 15593 step gets a geographic 2D CRS as target and
                            // that CRS's base as source; run in reverse here, it leads from the 2D
                            // CRS back to its base.
                            var co4 = CoordinateOperation.Create(15593);
                            co4.source_crs_code = from.source_geogcrs_code;
                            co4.target_crs_code = from.coord_ref_sys_code;

                            // The supplied ellipsoid is set on both ends and on the method object,
                            // so every generated step uses the same one.
                            co4.SourceEllipsoid = co4.TargetEllipsoid = co4.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co4, IsForward = false };
                            yield break;
                        }
                        case "geocentric":
                        {
                            var co1 = CoordinateOperation.Create(15593);
                            co1.source_crs_code = from.source_geogcrs_code;
                            co1.target_crs_code = from.coord_ref_sys_code;

                            co1.SourceEllipsoid = co1.TargetEllipsoid = co1.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co1, IsForward = false };

                            // The second step continues from that base to the geocentric target
                            // with operation 15592, which in every branch has the geocentric CRS
                            // as target.
                            var co2 = CoordinateOperation.Create(15592);
                            co2.source_crs_code = from.source_geogcrs_code;
                            co2.target_crs_code = to.coord_ref_sys_code;

                            co2.SourceEllipsoid = co2.TargetEllipsoid = co2.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co2, IsForward = true };
                            yield break;
                        }
                    }
                    // Other target kinds reach this break, and the iterator ends with no steps.
                    break;
                case "geographic 3D":
                    switch (to.coord_ref_sys_kind)
                    {
                        case "geographic 2D":
                        {
                            // Runs forward here, from the 2D target's base CRS to the 2D target
                            // itself.
                            var co3 = CoordinateOperation.Create(15593);
                            co3.source_crs_code = to.source_geogcrs_code;
                            co3.target_crs_code = to.coord_ref_sys_code;

                            co3.SourceEllipsoid = co3.TargetEllipsoid = co3.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co3, IsForward = true };
                            yield break;
                        }
                        case "geocentric":
                        {
                            // A single direct 15592 step from the 3D CRS to the geocentric one.
                            var co2 = CoordinateOperation.Create(15592);
                            co2.source_crs_code = from.coord_ref_sys_code;
                            co2.target_crs_code = to.coord_ref_sys_code;
                            co2.SourceEllipsoid = co2.TargetEllipsoid = co2.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co2, IsForward = true };
                            yield break;
                        }
                    }
                    break;
                case "geocentric":
                    switch (to.coord_ref_sys_kind)
                    {
                        case "geographic 2D":
                        {
                            // Two steps: 15592 reversed, from the geocentric CRS to the 2D
                            // target's base, then 15593 forward, from that base to the 2D target.
                            var co4 = CoordinateOperation.Create(15592);
                            co4.source_crs_code = to.source_geogcrs_code;
                            co4.target_crs_code = from.coord_ref_sys_code;
                            co4.SourceEllipsoid = co4.TargetEllipsoid = co4.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co4, IsForward = false };

                            var co3 = CoordinateOperation.Create(15593);
                            co3.source_crs_code = to.source_geogcrs_code;
                            co3.target_crs_code = to.coord_ref_sys_code;

                            co3.SourceEllipsoid = co3.TargetEllipsoid = co3.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co3, IsForward = true };
                            yield break;
                        }
                        case "geographic 3D":
                        {
                            // A single 15592 step run in reverse, from the geocentric CRS to the
                            // 3D target.
                            var co4 = CoordinateOperation.Create(15592);
                            co4.source_crs_code = to.coord_ref_sys_code;
                            co4.target_crs_code = from.coord_ref_sys_code;
                            // As in the other branches, the ellipsoid is also set on the method.
                            co4.SourceEllipsoid = co4.TargetEllipsoid = co4.CoordOpMethod.Ellipsoid = ellipsoid;
                            yield return new ConcatenatedOperation { CoordinateOperation = co4, IsForward = false };
                            yield break;
                        }
                    }
                    break;
            }
        }
    }
}
