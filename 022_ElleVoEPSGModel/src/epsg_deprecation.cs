/*
 * Records that a row in a named table was deprecated under a change, and optionally which code
 * replaced it.
 */
namespace ElleVo.EPSGModel
{
    using System;
    
    public class epsg_deprecation
    {
        public int deprecation_id { get; set; }
        public Nullable<System.DateTime> deprecation_date { get; set; }
        public double change_id { get; set; }
        public string object_table_name { get; set; }
        public Nullable<int> object_code { get; set; }
        /// <summary>
        /// This is null when no replacement is recorded.
        /// </summary>
        public Nullable<int> replaced_by { get; set; }
        public string deprecation_reason { get; set; }
    
        public virtual epsg_change epsg_change { get; set; }
    }
}
