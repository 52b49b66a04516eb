/*
 * Converts a geodetic datum model into a report record of display strings. It hands the ellipsoid
 * and prime meridian to the matching Create factories, so the whole datum becomes plain text for
 * report rows.
 */
using ElleVo.Geodetics.Models;
using System.Diagnostics;

namespace ElleVo.Geodetics.Reports.Data
{
    [DebuggerDisplay("{Name},{Code}")]
    public class Datum
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public Ellipsoid Ellipsoid { get; set; }

        public PrimeMeridian PrimeMeridian { get; set; }

        /// <summary>
        /// The ellipsoid is cast to ElleVo.Geodetics.Ellipsoid; any other implementation passes
        /// null to Ellipsoid.Create, which throws.
        /// </summary>
        public static Datum Create(GeodeticDatum datum)
        {
            // Code is stored as text through interpolation, so a numeric code needs no separate
            // formatting step.
            return new Datum
            {
                Name = datum.datum_name,
                Code = $"{datum.datum_code}",
                Ellipsoid = Ellipsoid.Create(datum.Ellipsoid as ElleVo.Geodetics.Ellipsoid),
                PrimeMeridian = PrimeMeridian.Create(datum.PrimeMeridian)
            };
        }
    }
}
