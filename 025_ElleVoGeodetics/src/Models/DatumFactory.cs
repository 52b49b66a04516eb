/*
 * Opens an EPSG context, finds the datum row for a code, and builds the Datum subclass that
 * matches its DatumType. For geodetic datums it also attaches the ellipsoid and prime meridian.
 * Area is resolved for every datum type before the context is disposed.
 */
using System;
using System.Linq;
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    public static class DatumFactory
    {
        public static Datum Create(int code)
        {
            using (var context = EPSGContextFactory.EpsgContext())
            {
                Datum datum = null;
                // First throws InvalidOperationException when no row has the code, so an unknown
                // code throws rather than returning null.
                var epsg = context.epsg_datums.First(i => i.datum_code == code);

                switch (epsg.DatumType)
                {
                    case DatumType.Geodetic:
                        // The .Value calls throw InvalidOperationException if a geodetic row has
                        // no ellipsoid or prime meridian code.
                        datum = new GeodeticDatum(epsg)
                        {
                            Ellipsoid = Ellipsoid.Create(epsg.ellipsoid_code.Value),
                            PrimeMeridian = PrimeMeridian.Create(epsg.prime_meridian_code.Value)
                        };
                        break;
                    case DatumType.Vertical:
                        datum = new VerticalDatum(epsg);
                        break;
                    case DatumType.Engineering:
                        datum = new EngineeringDatum(epsg);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("Datum type not supported");
                }

                // Runs after the switch so that geodetic, vertical and engineering datums all get
                // their Area.
                datum.Area = Area.Create(datum.area_of_use_code);

                return datum;
            }
        }
    }
}
