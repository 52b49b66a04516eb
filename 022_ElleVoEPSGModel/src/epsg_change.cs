/*
 * Records one change request to the dataset, with its report and closing dates and the
 * deprecations it caused.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_change
    {
        public epsg_change()
        {
            this.epsg_deprecations = new HashSet<epsg_deprecation>();
        }
    
        /// <summary>
        /// This key is a double, unlike the string change_id on the other entities, and
        /// epsg_deprecation.change_id has the same double type.
        /// </summary>
        public double change_id { get; set; }
        public System.DateTime report_date { get; set; }
        public Nullable<System.DateTime> date_closed { get; set; }
        public string reporter { get; set; }
        public string request { get; set; }
        public string tables_affected { get; set; }
        public string codes_affected { get; set; }
        public string change_comment { get; set; }
        public string action { get; set; }
    
        public virtual ICollection<epsg_deprecation> epsg_deprecations { get; set; }
    }
}
