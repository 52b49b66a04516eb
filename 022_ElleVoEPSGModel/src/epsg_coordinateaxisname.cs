/*
 * Holds the name and description of a coordinate axis, shared by every axis that points to it
 * through coord_axis_name_code.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_coordinateaxisname
    {
        /// <summary>
        /// The axes collection starts empty and non-null, so a new or unloaded name can be
        /// enumerated without a null check.
        /// </summary>
        public epsg_coordinateaxisname()
        {
            this.epsg_coordinateaxes = new HashSet<epsg_coordinateaxis>();
        }
    
        public int coord_axis_name_code { get; set; }
        public string coord_axis_name { get; set; }
        public string description { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_coordinateaxis> epsg_coordinateaxes { get; set; }
    }
}
