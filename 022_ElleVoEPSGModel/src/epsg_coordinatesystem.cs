/*
 * Models a coordinate system of a given type and dimension, with its axes and the CRSs built on
 * it.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_coordinatesystem
    {
        public epsg_coordinatesystem()
        {
            // Creating empty sets at construction keeps both collections non-null on new objects.
            this.epsg_coordinateaxes = new HashSet<epsg_coordinateaxis>();
            this.epsg_coordinatereferencesystems = new HashSet<epsg_coordinatereferencesystem>();
        }
    
        public int coord_sys_code { get; set; }
        public string coord_sys_name { get; set; }
        public string coord_sys_type { get; set; }
        /// <summary>
        /// dimension is a stored count, and nothing here checks that it equals the number of axes
        /// in epsg_coordinateaxes.
        /// </summary>
        public short dimension { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_coordinateaxis> epsg_coordinateaxes { get; set; }
        public virtual ICollection<epsg_coordinatereferencesystem> epsg_coordinatereferencesystems { get; set; }
    }
}
