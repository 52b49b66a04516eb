/*
 * Named category that change logs are linked to through ChangeTag rows.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ElleVo.Documents.Models
{
    public class Tag
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public virtual ICollection<ChangeTag> ChangeTags { get; set; }
        public bool Deleted { get; set; }
    }
}
