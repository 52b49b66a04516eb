/*
 * Declares the public asynchronous contract for document handling: adding files, linking document
 * references to objects, recording change logs and reading tags. It also extends
 * IDocumentsProvider and ILoadable, and raises Updated for listeners.
 */
using ElleVo.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ElleVo.Documents.Models
{
    public interface IDocumentService : IDocumentsProvider, ILoadable
    {
        Task<string> AddFileAsync(string path, string relativeFolder);

        Task DeleteDocReferenceAsync(int docReferenceId);

        Task DeleteChangeLogAsync(int changeLogId);

        /// <summary>
        /// The two overloads differ only in how the associated object is passed: as an IUniqueName
        /// here, or as an int object reference id below.
        /// </summary>
        Task<int> AddDocReferenceAsync(DocReference docReference, IUniqueName associatedObject, string username, string checkedBy, string description, IEnumerable<int> tagIds);

        Task<int> AddDocReferenceAsync(DocReference docReference, int objectReferenceId, string username, string checkedBy, string description, IEnumerable<int> tagIds);

        /// <summary>
        /// The page number and tag ids default to null, so callers may leave them out; unlike
        /// AddFileAsync, this returns no value.
        /// </summary>
        Task CreateAndAddDocReferenceAsync(string documentSourcePath, string relativeFolder, IUniqueName associatedObject,
            string username, string checkedBy, string description, int? pdfPageNumber = null, IEnumerable<int> tagIds = null);

        Task<List<DocReference>> GetDocReferencesAsync(Guid objectReference);

        Task<List<DocReference>> GetDocReferencesAsync();

        /// <summary>
        /// Object references are looked up by Guid here, but AddObjectReferenceAsync returns an
        /// int.
        /// </summary>
        Task<ObjectReference> GetObjectReferenceAsync(Guid objectReferenceId);

        Task<int> AddObjectReferenceAsync(ObjectReference objectReference);

        Task<List<ChangeLog>> GetChangeLogsAsync();

        Task<List<ChangeLog>> GetChangeLogsAsync(Guid objectReferenceId);

        Task<ChangeLog> GetChangeLogAsync(int changeLogId);

        Task<int> GetChangeLogIdAsync(int documentRefId);

        Task<int> AddChangeLogAsync(ChangeLog log, IEnumerable<int> tagIds = null);

        Task<List<Tag>> GetTagsAsync();

        Task<List<Tag>> GetTagsAsync(int changeLogId);

        Task<List<Tag>> GetTagsForObjectAsync(Guid objectId);

        event EventHandler<EventArgs> Updated;
    }
}
