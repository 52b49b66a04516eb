using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ElleVo.DataArchive.DataModels
{
    /// <summary>
    /// A quick fix source of a station: its configuration (QuickFixConfig in its database form) and
    /// the report queries stored with it.
    /// </summary>
    public class FixSource
    {
        [Key]
        public Guid Id { get; set; }

        public Int32 StationId { get; set; }

        [Required]
        public String Name { get; set; }

        public String Description { get; set; }

        public String Config { get; set; }

        public List<FixQuery> QueryItems { get; set; }
    }

    /// <summary>
    /// A report query of a fix source; Data holds the QuickFixQueryConfig as XML.
    /// </summary>
    public class FixQuery
    {
        [Key]
        public Guid Id { get; set; }

        [Required]
        public String Name { get; set; }

        public String Description { get; set; }

        public String ItemType { get; set; }

        public String Data { get; set; }
    }
}
