/*
 * Builds a report record for a geographic 2D CRS whose setters are private, so only Create fills
 * it; Create copies name, summary and code and converts the datum.
 */
using ElleVo.Geodetics.Models;
using System.Diagnostics;

namespace ElleVo.Geodetics.Reports.Data
{
    [DebuggerDisplay("{Name},{Code}")]
    public class Geographic2DCrs
    {
        public string Name { get; private set; }
        public string Summary { get; private set; }
        public string Code { get; private set; }

        public Datum Datum { get; private set; }

        public static Geographic2DCrs Create(ElleVo.Geodetics.Models.Geographic2DCrs geographic2DCrs)
        {
            return new Geographic2DCrs
            {
                Name = geographic2DCrs.CrsName,
                Summary = geographic2DCrs.Summary,
                Code = $"{geographic2DCrs.CrsCode}",
                Datum = Datum.Create(geographic2DCrs.CoordinateReferenceSystem.Datum as GeodeticDatum),
            };
        }
    }
}
