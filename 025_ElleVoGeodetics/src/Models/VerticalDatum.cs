/*
 * A Datum subclass for vertical rows that only copies the row's fields.
 */
using ElleVo.EPSGModel;

namespace ElleVo.Geodetics.Models
{
    public class VerticalDatum : Datum
    {
        internal VerticalDatum(epsg_datum datum)
            : base(datum)
        {
        }
    }
}
