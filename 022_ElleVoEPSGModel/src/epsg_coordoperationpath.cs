/*
 * Orders the single operations within a concatenated operation, with one row per step numbered by
 * op_path_step.
 */
namespace ElleVo.EPSGModel
{
    public class epsg_coordoperationpath
    {
        public int concat_operation_code { get; set; }
        public int single_operation_code { get; set; }
        public short op_path_step { get; set; }
    
        public virtual epsg_coordoperation epsg_coordoperation_concat { get; set; }
        public virtual epsg_coordoperation epsg_coordoperation_single { get; set; }
    }
}
