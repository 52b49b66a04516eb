/*
 * Entity for one version-history row: a code, an optional date, the version number as text,
 * remarks, and text references to the versions it supersedes and is superseded by.
 */
using System;

namespace ElleVo.EPSGModel
{
    public class epsg_versionhistory
    {
        #region EF Properties
        public int version_history_code { get; set; }
        public Nullable<System.DateTime> version_date { get; set; }
        public string version_number { get; set; }
        public string version_remarks { get; set; }
        public string superceded_by { get; set; }
        public string supercedes { get; set; }
        #endregion
    }
}
