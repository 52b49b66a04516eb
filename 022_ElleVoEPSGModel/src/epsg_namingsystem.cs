/*
 * Names a naming system and collects the aliases recorded under it.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_namingsystem
    {
        public epsg_namingsystem()
        {
            // The alias collection, named like the alias class itself, starts empty, so it is
            // non-null before loading.
            this.epsg_alias = new HashSet<epsg_alias>();
        }
    
        public int naming_system_code { get; set; }
        public string naming_system_name { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_alias> epsg_alias { get; set; }
    }
}
