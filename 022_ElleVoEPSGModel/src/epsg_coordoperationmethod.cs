/*
 * Describes a coordinate operation method with its formula and example text. It links to the
 * operations that use the method and, through usage rows, to the parameters it takes.
 */
namespace ElleVo.EPSGModel
{
    using System;
    using System.Collections.Generic;
    
    public class epsg_coordoperationmethod
    {
        public epsg_coordoperationmethod()
        {
            // Both collections start empty, so a new method can be given operations and parameter
            // usages before it is saved.
            this.epsg_coordoperations = new HashSet<epsg_coordoperation>();
            this.epsg_coordoperationparamusages = new HashSet<epsg_coordoperationparamusage>();
        }
    
        public int coord_op_method_code { get; set; }
        public string coord_op_method_name { get; set; }
        public bool reverse_op { get; set; }
        public string formula { get; set; }
        public string example { get; set; }
        public string remarks { get; set; }
        public string information_source { get; set; }
        public string data_source { get; set; }
        public System.DateTime revision_date { get; set; }
        public string change_id { get; set; }
        public bool deprecated { get; set; }
    
        public virtual ICollection<epsg_coordoperation> epsg_coordoperations { get; set; }
        /// <summary>
        /// Parameters are reached through usage rows rather than directly, and those rows carry
        /// each parameter's sort order.
        /// </summary>
        public virtual ICollection<epsg_coordoperationparamusage> epsg_coordoperationparamusages { get; set; }
    }
}
