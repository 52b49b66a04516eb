/*
 * Join entity linking one change log to one tag by their ids. The two-argument constructor fills
 * only the foreign keys and leaves the navigation properties to Entity Framework.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace ElleVo.Documents.Models
{
    public class ChangeTag {
        public ChangeTag() {
        }

        /// <summary>
        /// Argument order is tag id first, then change log id.
        /// </summary>
        public ChangeTag(int tagId, int changeId)
        {
            TagId = tagId;
            ChangeLogId = changeId;
        }

        [Key]
        public int Id { get; set; }

        public int ChangeLogId { get; set; }
        [ForeignKey("ChangeLogId")]
        public virtual ChangeLog ChangeLog { get; set; }
        public int TagId { get; set; }
        [ForeignKey("TagId")]
        public virtual Tag Tag { get; set; }
        public bool Deleted { get; set; }
    }
}
