/*
 * Exposes the ellipsoid that a geodetic datum is built on.
 */
namespace ElleVo.Geodetics.Models
{
    public interface IGeodeticDatum
    {
        IEllipsoid Ellipsoid { get; }
    }
}
