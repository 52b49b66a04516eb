/*
 * Link row joining one object reference to one document by their ids; DocumentContext keys it on
 * both ids and makes each side required. The constructor takes the object id first, then the
 * document id.
 */
using System.Collections.Generic;

namespace ElleVo.Documents.Models
{
    public class ObjectDocument
    {
        public ObjectDocument() {
        }

        public ObjectDocument(int obj, int doc) {
            ObjectReferenceId = obj;
            DocReferenceId = doc;
        }

        public int ObjectReferenceId { get; set; }
        public int DocReferenceId { get; set; }
        public virtual ICollection<ObjectReference> ObjectReferences { get; set; }
        public virtual ICollection<DocReference> DocReferences { get; set; }
        public bool Deleted { get; set; }
    }
}
