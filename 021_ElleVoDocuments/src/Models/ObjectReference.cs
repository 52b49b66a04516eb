/*
 * Database record for an external object, matched to it by ObjectGuid. Id is the database key that
 * change logs and document links use.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace ElleVo.Documents.Models
{
    public class ObjectReference {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public Guid ObjectGuid { get; set; }
        public string Description { get; set; }
        public virtual ICollection<ObjectDocument> ObjectDocuments { get; set; }
        public bool Deleted { get; set; }
    }
}
