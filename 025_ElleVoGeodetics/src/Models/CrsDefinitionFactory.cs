/*
 * Looks up a CRS by its numeric code and returns the CrsDefinition subclass whose kind string
 * matches. It returns null when the lookup gives null or when the kind is not geocentric,
 * geographic 3D, geographic 2D or projected.
 */
namespace ElleVo.Geodetics.Models
{
    public static class CrsDefinitionFactory
    {
        public static CrsDefinition CreateCrsDefinition(int code)
        {
            var crs = CoordinateReferenceSystem.Create(code);

            if (crs == null)
            {
                return null;
            }

            switch (crs.coord_ref_sys_kind)
            {
                case "geocentric":
                    return GeocentricCrsDefinition.Create(crs);
                case "geographic 3D":
                    return Geographic3DCrsDefinition.Create(crs);
                case "geographic 2D":
                    return Geographic2DCrsDefinition.Create(crs);
                case "projected":
                    return ProjectedCrsDefinition.Create(crs);
                default:
                    return null;
            }
        }
    }
}
