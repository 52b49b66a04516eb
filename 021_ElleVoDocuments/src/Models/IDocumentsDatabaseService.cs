/*
 * Declares the assembly-internal data-access contract behind the document service, covering doc
 * references, object references, object-document links, change logs and tags. Implementations work
 * through an IConnectionProvider supplied by SetConnectionProvider.
 */
using ElleVo.DatabaseConnection.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.Documents.Models
{
    internal interface IDocumentsDatabaseService 
    {
        IConnectionProvider ConnectionProvider { get; }
        /// <summary>
        /// The provider can be read through the property but can only be replaced through this
        /// method.
        /// </summary>
        void SetConnectionProvider(IConnectionProvider value);

        Task<int> AddDocReferenceAsync(DocReference docReference);

        Task<List<DocReference>> GetDocReferencesAsync(Guid objectReference);

        Task<List<DocReference>> GetDocReferencesAsync();

        Task<List<ChangeLog>> GetChangeLogsAsync();

        Task<List<ChangeLog>> GetChangeLogsAsync(Guid objectReferenceId);

        Task<ChangeLog> GetChangeLogAsync(int changeLogId);

        Task<int> GetChangeLogIdAsync(int docRefId);

        Task DeleteDocReferenceAsync(int docReferenceId);

        Task DeleteChangeLogAsync(int changeLogId);

        Task<ObjectReference> GetObjectReferenceAsync(Guid objectReferenceId);

        /// <summary>
        /// This returns a Task despite having no Async suffix, so callers must await it; the same
        /// holds for GetObjectDocument.
        /// </summary>
        Task<int> AddObjectReference(ObjectReference objectReference);

        Task<ObjectDocument> GetObjectDocument(int objectId, int documentId);

        Task AddObjectDocumentAsync(ObjectDocument objDoc);

        /// <summary>
        /// Unlike the public service, this takes no tag ids; they go to AddChangeTagsAsync in a
        /// separate call.
        /// </summary>
        Task<int> AddChangeLogAsync(ChangeLog log);

        Task AddTagAsync(Tag tag);

        Task<Tag> GetTagAsync(int tagId);

        Task<List<Tag>> GetTagsAsync();

        Task<List<Tag>> GetTagsAsync(int changeLogId);

        Task<List<Tag>> GetTagsForObjectAsync(Guid objectId);

        Task AddChangeTagsAsync(int changeLogId, IEnumerable<int> tagIds);

        event EventHandler<EventArgs> Updated;
    }
}
