/*
 * Entity for a prime meridian record: its code, its longitude from Greenwich with the unit given
 * by uom_code, and the datums that refer to it.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.EPSGModel
{
    public class epsg_primemeridian
    {
        public epsg_primemeridian()
        {
            // The datum set starts out empty, so datums can be added to a new instance without a
            // null check.
            this.epsg_datums = new HashSet<epsg_datum>();
        }

        #region EF Properties
        public int prime_meridian_code { get; set; }
        public string prime_meridian_name { get; set; }
        /// <summary>
        /// This is a bare number, so read uom_code or the linked unit to learn its unit.
        /// </summary>
        public double greenwich_longitude { get; set; }
        public int uom_code { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }

        public virtual ICollection<epsg_datum> epsg_datums { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure { get; set; }
        #endregion
    }
}
