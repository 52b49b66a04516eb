/*
 * Joins a method to a parameter with a sort order and sign-reversal text, and collects the values
 * that operations give for that pairing.
 */
namespace ElleVo.EPSGModel
{
    using System.Collections.Generic;
    
    public class epsg_coordoperationparamusage
    {
        public epsg_coordoperationparamusage()
        {
            this.epsg_coordoperationparamvalues = new HashSet<epsg_coordoperationparamvalue>();
        }
    
        public int coord_op_method_code { get; set; }
        public int parameter_code { get; set; }
        /// <summary>
        /// This is the parameter's position within its method, because the set of usages has no
        /// order of its own.
        /// </summary>
        public short sort_order { get; set; }
        public string param_sign_reversal { get; set; }
    
        public virtual epsg_coordoperationmethod epsg_coordoperationmethod { get; set; }
        public virtual epsg_coordoperationparam epsg_coordoperationparam { get; set; }
        public virtual ICollection<epsg_coordoperationparamvalue> epsg_coordoperationparamvalues { get; set; }
    }
}
