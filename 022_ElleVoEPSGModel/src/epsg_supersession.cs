using System;

namespace ElleVo.EPSGModel
{
    /// <summary>
    /// If one coordinate reference system (CRS), usually known by a code or name, supersedes (replaces) another
    /// then the superseded CRS should not in general be used.
    /// 
    /// A CRS may be directly prohibited for use, deprecated (able to be used but not recommended), 
    /// or merely noted that a 'new' one is superseding it without prejudice to its continued use.
    /// 
    /// While in some cases, coordinate operation methods (mostly applicable to coordinate conversions) 
    /// have a similar role in relation to parameters, constructs for superseding methods are not included in this release.
    /// </summary>
    public class epsg_supersession
    {
        #region EF Properties
        /// <summary>
        /// One supersession record, identified by supersession_id.
        /// </summary>
        public int supersession_id { get; set; }
        /// <summary>
        /// Together with object_code this names the superseded object, so the same code can appear
        /// for different tables.
        /// </summary>
        public string object_table_name { get; set; }
        public int object_code { get; set; }
        /// <summary>
        /// Null when the record names no replacing object.
        /// </summary>
        public Nullable<int> superseded_by { get; set; }
        public string supersession_type { get; set; }
        /// <summary>
        /// Null when no year is recorded; held as a short.
        /// </summary>
        public Nullable<short> supersession_year { get; set; }
        public string remarks { get; set; }
        #endregion     
    }
}
