/*
 * Report records for an ellipsoid and a prime meridian, each filled by a static Create that copies
 * the model's name and turns its code and numeric values into strings.
 */
using System.Diagnostics;

namespace ElleVo.Geodetics.Reports.Data
{
    [DebuggerDisplay("{Name},{Code},{SemiMajorAxis},{InverseFlattening}")]
    public class Ellipsoid
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public string SemiMajorAxis { get; set; }
        public string InverseFlattening { get; set; }

        /// <summary>
        /// The two size values carry their own prefix, so a semi-major axis of 6378137 is stored as
        /// "a = 6378137", and the report's value cell shows it in that form.
        /// </summary>
        public static Ellipsoid Create(ElleVo.Geodetics.Ellipsoid ellipsoid)
        {
            return new Ellipsoid
            {
                Name = ellipsoid.EllipsoidName,
                Code = $"{ellipsoid.ellipsoid_code}",
                SemiMajorAxis = $"a = {ellipsoid.SemiMajorAxis}",
                InverseFlattening = $"1/f = {ellipsoid.InverseFlattening}"
            };
        }
    }

    [DebuggerDisplay("{Name},{Code},{Longitude}")]
    public class PrimeMeridian
    {
        public string Name { get; set; }
        public string Code { get; set; }

        public string Longitude { get; set; }

        /// <summary>
        /// Longitude is interpolated as it stands, with no label or unit added.
        /// </summary>
        public static PrimeMeridian Create(ElleVo.Geodetics.PrimeMeridian primeMeridian)
        {
            return new PrimeMeridian()
            {
                Name = primeMeridian.Name,
                Code = $"{primeMeridian.Code}",
                Longitude = $"{primeMeridian.Longitude}"
            };
        }
    }
}
