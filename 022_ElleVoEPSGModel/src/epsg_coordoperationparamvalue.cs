/*
 * Stores the value of one parameter for one operation, as an optional number with a unit or as
 * file-reference text.
 */
namespace ElleVo.EPSGModel
{
    using System;
    
    public class epsg_coordoperationparamvalue
    {
        public int coord_op_code { get; set; }
        public int coord_op_method_code { get; set; }
        public int parameter_code { get; set; }
        /// <summary>
        /// Both the number and the unit are nullable, so readers must handle a value that has no
        /// number.
        /// </summary>
        public Nullable<double> parameter_value { get; set; }
        public string param_value_file_ref { get; set; }
        public Nullable<int> uom_code { get; set; }
    
        public virtual epsg_coordoperation epsg_coordoperation { get; set; }
        public virtual epsg_coordoperationparamusage epsg_coordoperationparamusage { get; set; }
        public virtual epsg_unitofmeasure epsg_unitofmeasure { get; set; }
    }
}
