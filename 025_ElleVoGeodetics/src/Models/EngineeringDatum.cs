/*
 * A Datum subclass for engineering rows that only copies the row's fields.
 */
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    public class EngineeringDatum : Datum
    {
        internal EngineeringDatum(epsg_datum datum)
            : base(datum)
        {
        }
    }
}
