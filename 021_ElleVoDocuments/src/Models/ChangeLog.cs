/*
 * Entity for one change-log row: who made a change, who checked it, when, and a description. It is
 * tied to a required object reference, an optional document reference and a set of tag links, and
 * Entity Framework maps it through the DocumentContext Changes set.
 */
using ElleVo.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;

namespace ElleVo.Documents.Models
{
    public class ChangeLog
    {
        [Key]
        public int Id { get; set; }

        public DateTime TimeStamp { get; set; }
        public string Operator { get; set; }
        public string CheckedBy { get; set; }

        // there may be multiple references to the same object, with different sources
        public int ObjectReferenceId { get; set; }
        [ForeignKey("ObjectReferenceId")]
        public virtual ObjectReference ObjectReference { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Nullable, so a log can exist with no document attached.
        /// </summary>
        public int? DocReferenceId { get; set; }
        [ForeignKey("DocReferenceId")]
        public virtual DocReference DocReference { get; set; }
        public virtual ICollection<ChangeTag> ChangeTags { get; set; }
        public bool Deleted { get; set; }
    }
}
