/*
 * Builds a read-only report record for a projected CRS, turning each projection parameter into a
 * GeodeticParameter and nesting the record of the geographic CRS the projection is based on.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ElleVo.Geodetics.Reports.Data
{
    [DebuggerDisplay("{Name},{Code}")]
    public class Projected2DCrs
    {
        public string Name { get; private set; }
        public string Summary { get; private set; }
        public string Code { get; private set; }

        /// <summary>
        /// Filled by ToList in Create, so it keeps the projection's parameter order and does not
        /// change once built.
        /// </summary>
        public IReadOnlyList<GeodeticParameter> Parameters { get; private set; }

        public Geographic2DCrs SourceGeographic2DCrs { get; private set; }

        public static Projected2DCrs Create(ElleVo.Geodetics.Models.ProjectedCrs projected2DCrs)
        {
            // SourceGeographic2DCrs must be a Models.Geographic2DCrs, or the cast hands null to
            // Geographic2DCrs.Create.
            return new Projected2DCrs
            {
                Name = projected2DCrs.CrsName,
                Summary = projected2DCrs.Summary,
                Code = $"{projected2DCrs.CrsCode}",
                Parameters =  projected2DCrs.CoordinateReferenceSystem.ProjectionCoordOp.ParameterList
                    .Select(pl => GeodeticParameter.Create(pl)).ToList(),
                SourceGeographic2DCrs = Geographic2DCrs.Create(projected2DCrs.SourceGeographic2DCrs as ElleVo.Geodetics.Models.Geographic2DCrs)
            };
        }
    }
}
