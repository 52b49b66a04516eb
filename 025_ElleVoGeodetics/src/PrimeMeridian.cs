/*
 * Wraps an EPSG prime meridian row, either loaded by code or copied from a record, and exposes its
 * code, name and Greenwich longitude, the last also as a typed Longitude.
 */
using System.Linq;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;



namespace ElleVo.Geodetics
{
    public class PrimeMeridian : epsg_primemeridian
    {
        /// <summary>
        /// First throws InvalidOperationException when no row has the code; the copied object
        /// outlives the disposed context.
        /// </summary>
        public static PrimeMeridian Create(int code)
        {
            using (EPSGEntities context = EPSGContextFactory.EpsgContext())
            {
                return new PrimeMeridian(context.epsg_primemeridians.First(i => i.prime_meridian_code == code));
            }
        }


        /// <summary>
        /// Leaves every column at its default, so the Greenwich longitude is 0 and IsNotGreenwitch
        /// is false until fields are set.
        /// </summary>
        public PrimeMeridian()
        {

        }

        private PrimeMeridian(epsg_primemeridian pm)
        {
            this.prime_meridian_code = pm.prime_meridian_code;
            this.prime_meridian_name = pm.prime_meridian_name;
            this.greenwich_longitude = pm.greenwich_longitude;
            this.uom_code = pm.uom_code;
            this.remarks = pm.remarks;
            this.information_source = pm.information_source;
            this.data_source = pm.data_source;
            this.revision_date = pm.revision_date;
            this.change_id = pm.change_id;
            this.deprecated = pm.deprecated;
        }

        public int Code
        {
            get { return this.prime_meridian_code; }
            set { this.prime_meridian_code = value; }
        }

        public string Name
        {
            get { return this.prime_meridian_name; }
            set { this.prime_meridian_name = value; }
        }

        public Longitude Longitude
        {
            // Converted from the raw value with uom_code on each read, so the result depends on
            // the unit code matching the stored value.
            get { return Longitude.FromEpsgUom(this.greenwich_longitude, this.uom_code); }
        }

        /// <summary>
        /// Is not greenwich.
        /// </summary>
        public bool IsNotGreenwitch
        {
            // Compares the raw value, so 0 in any unit counts as Greenwich.
            get { return this.greenwich_longitude != 0; }
        }

        public int UoMCode { get { return this.uom_code; } }
        public double LongitudeValue { get { return this.greenwich_longitude; } }
    }
}
