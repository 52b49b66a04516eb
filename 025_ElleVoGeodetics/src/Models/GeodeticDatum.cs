/*
 * A Datum built from a geodetic row that also holds the ellipsoid and prime meridian, which
 * DatumFactory sets after construction.
 */
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    public class GeodeticDatum : Datum, IGeodeticDatum
    {
        public GeodeticDatum(epsg_datum datum)
            : base(datum)
        {
        }

        public IEllipsoid Ellipsoid { get; internal set; }

        public PrimeMeridian PrimeMeridian { get; internal set; }
    }
}
