/*
 * Holds one alternative name for a row in another EPSG table, identified by table name and code,
 * together with the naming system it belongs to.
 */
namespace ElleVo.EPSGModel
{
    public class epsg_alias
    {
        public int alias_code { get; set; }
        public string object_table_name { get; set; }
        public int object_code { get; set; }
        public int naming_system_code { get; set; }
        public string alias { get; set; }
        public string remarks { get; set; }
    
        public virtual epsg_namingsystem epsg_namingsystem { get; set; }
    }
}
