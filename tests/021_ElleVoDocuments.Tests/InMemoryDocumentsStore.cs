/*
 * Keeps each table of the documents database as a public list, so tests can inspect the rows
 * directly. Insert methods give a row the list's count plus one as its Id, so ids run 1, 2, 3 in
 * insertion order. Deletes only set a Deleted flag, so no list shrinks and no Id is handed out
 * twice. Lookups by object Guid first find the object reference, then join through the link rows
 * or the log's ObjectReferenceId, and return an empty list when the Guid is unknown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.DatabaseConnection.Models;
using ElleVo.Documents.Models;

namespace ElleVo.Documents.Tests
{
    /// <summary>
    /// Stands in for the SQL Server store behind the document service: rows in lists, keys
    /// assigned on insert as the database would.
    /// </summary>
    internal class InMemoryDocumentsStore : IDocumentsDatabaseService
    {
        public readonly List<DocReference> Documents = new List<DocReference>();
        public readonly List<ObjectReference> Objects = new List<ObjectReference>();
        public readonly List<ObjectDocument> Links = new List<ObjectDocument>();
        public readonly List<ChangeLog> Logs = new List<ChangeLog>();
        public readonly List<Tag> Tags = new List<Tag>();
        public readonly List<ChangeTag> ChangeTags = new List<ChangeTag>();
        /// <summary>
        /// Counts AddChangeTagsAsync calls rather than rows, so a test can tell an empty tag list
        /// apart from no call at all.
        /// </summary>
        public int ChangeTagCalls;

        public IConnectionProvider ConnectionProvider { get; private set; }

        public void SetConnectionProvider(IConnectionProvider value) => ConnectionProvider = value;

        /// <summary>
        /// The first document gets Id 1, the second 2, and so on.
        /// </summary>
        public Task<int> AddDocReferenceAsync(DocReference docReference)
        {
            docReference.Id = Documents.Count + 1;
            Documents.Add(docReference);
            return Task.FromResult(docReference.Id);
        }

        public Task<List<DocReference>> GetDocReferencesAsync(Guid objectReference)
        {
            var obj = Objects.FirstOrDefault(o => o.ObjectGuid == objectReference);
            // Returns the documents joined to the object through a link row; this overload does
            // not filter out deleted documents.
            return Task.FromResult(obj == null
                ? new List<DocReference>()
                : Documents.Where(d => Links.Any(l => l.ObjectReferenceId == obj.Id && l.DocReferenceId == d.Id)).ToList());
        }

        /// <summary>
        /// Returns every document not flagged as deleted, with no object filter.
        /// </summary>
        public Task<List<DocReference>> GetDocReferencesAsync() => Task.FromResult(Documents.Where(d => !d.Deleted).ToList());

        public Task<List<ChangeLog>> GetChangeLogsAsync() => Task.FromResult(Logs.Where(l => !l.Deleted).ToList());

        public Task<List<ChangeLog>> GetChangeLogsAsync(Guid objectReferenceId)
        {
            var obj = Objects.FirstOrDefault(o => o.ObjectGuid == objectReferenceId);
            return Task.FromResult(obj == null
                ? new List<ChangeLog>()
                : Logs.Where(l => l.ObjectReferenceId == obj.Id && !l.Deleted).ToList());
        }

        public Task<ChangeLog> GetChangeLogAsync(int changeLogId) => Task.FromResult(Logs.FirstOrDefault(l => l.Id == changeLogId));

        /// <summary>
        /// Returns 0 when no log refers to the document; no log can have that Id, because ids start
        /// at 1.
        /// </summary>
        public Task<int> GetChangeLogIdAsync(int docRefId) => Task.FromResult(Logs.FirstOrDefault(l => l.DocReferenceId == docRefId)?.Id ?? 0);

        /// <summary>
        /// Sets the flag instead of removing the row, so later inserts never reuse an Id.
        /// </summary>
        public Task DeleteDocReferenceAsync(int docReferenceId)
        {
            Documents.Where(d => d.Id == docReferenceId).ToList().ForEach(d => d.Deleted = true);
            return Task.CompletedTask;
        }

        public Task DeleteChangeLogAsync(int changeLogId)
        {
            Logs.Where(l => l.Id == changeLogId).ToList().ForEach(l => l.Deleted = true);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Null when no object reference has this Guid.
        /// </summary>
        public Task<ObjectReference> GetObjectReferenceAsync(Guid objectReferenceId) => Task.FromResult(Objects.FirstOrDefault(o => o.ObjectGuid == objectReferenceId));

        public Task<int> AddObjectReference(ObjectReference objectReference)
        {
            objectReference.Id = Objects.Count + 1;
            Objects.Add(objectReference);
            return Task.FromResult(objectReference.Id);
        }

        /// <summary>
        /// Null when this object and document have no link row.
        /// </summary>
        public Task<ObjectDocument> GetObjectDocument(int objectId, int documentId) =>
            Task.FromResult(Links.FirstOrDefault(l => l.ObjectReferenceId == objectId && l.DocReferenceId == documentId));

        /// <summary>
        /// Link rows get no Id, and pairs are not checked, so adding the same pair twice stores it
        /// twice.
        /// </summary>
        public Task AddObjectDocumentAsync(ObjectDocument objDoc)
        {
            Links.Add(objDoc);
            return Task.CompletedTask;
        }

        public Task<int> AddChangeLogAsync(ChangeLog log)
        {
            log.Id = Logs.Count + 1;
            Logs.Add(log);
            return Task.FromResult(log.Id);
        }

        public Task AddTagAsync(Tag tag)
        {
            tag.Id = Tags.Count + 1;
            Tags.Add(tag);
            return Task.CompletedTask;
        }

        public Task<Tag> GetTagAsync(int tagId) => Task.FromResult(Tags.FirstOrDefault(t => t.Id == tagId));

        public Task<List<Tag>> GetTagsAsync() => Task.FromResult(Tags.Where(t => !t.Deleted).ToList());

        /// <summary>
        /// Maps each non-deleted change tag to its Tag; First throws if a change tag names a tag Id
        /// that was never added.
        /// </summary>
        public Task<List<Tag>> GetTagsAsync(int changeLogId) =>
            Task.FromResult(ChangeTags.Where(c => c.ChangeLogId == changeLogId && !c.Deleted).Select(c => Tags.First(t => t.Id == c.TagId)).ToList());

        public Task<List<Tag>> GetTagsForObjectAsync(Guid objectId) => throw new NotSupportedException();

        public Task AddChangeTagsAsync(int changeLogId, IEnumerable<int> tagIds)
        {
            // Counted before any row is written, so an empty tagIds still counts as one call.
            ChangeTagCalls++;
            // Each id becomes one ChangeTag row for the given log, and duplicate ids are kept.
            foreach (var tagId in tagIds.ToArray())
            {
                ChangeTags.Add(new ChangeTag(tagId, changeLogId));
            }
            return Task.CompletedTask;
        }

        public event EventHandler<EventArgs> Updated;
    }
}
