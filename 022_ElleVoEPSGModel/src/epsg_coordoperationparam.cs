/*
 * Defines one operation parameter by name and description, linked through usage rows to the
 * methods that use it.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_coordoperationparam
    {
        public epsg_coordoperationparam()
        {
            // The usages collection starts as an empty set, so it is non-null on a newly
            // constructed parameter.
            this.epsg_coordoperationparamusages = new HashSet<epsg_coordoperationparamusage>();
        }
    
        public int parameter_code { get; set; }
        public string parameter_name { get; set; }
        public string description { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_coordoperationparamusage> epsg_coordoperationparamusages { get; set; }
    }
}
