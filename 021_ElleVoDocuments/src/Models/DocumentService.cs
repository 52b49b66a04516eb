/*
 * MEF-exported facade that stores document files and records them in the document database. Load
 * hooks the imported DocumentsDatabaseModule, so the active database service is picked up when the
 * module loads and dropped when it unloads. Every database method forwards to that service and
 * throws while none is set. Updated is raised when the module loads, when the database service
 * raises its own Updated, and after each AddDocReferenceAsync. Files are copied into a folder
 * below DocumentStoreLocation, and references store paths relative to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;

namespace ElleVo.Documents.Models
{
    [Export(typeof(IDocumentService))]
    public class DocumentService : IDocumentService, IDocumentsProvider, ILoadable
    {
        [Import]
        private DocumentsDatabaseModule documentDatabaseModule;

        private IDocumentsDatabaseService documentsDatabaseService;

        /// <summary>
        /// The setter moves the Updated subscription from the old service to the new one. A
        /// replaced or cleared service therefore no longer triggers this class's Updated, and
        /// assigning the same service again still leaves exactly one subscription.
        /// </summary>
        internal IDocumentsDatabaseService DocumentsDatabaseService
        {
            get => documentsDatabaseService;
            set
            {
                if (documentsDatabaseService != null)
                {
                    documentsDatabaseService.Updated -= OnServiceUpdated;
                }
                
                documentsDatabaseService = value;
                
                if (documentsDatabaseService != null)
                {
                    documentsDatabaseService.Updated += OnServiceUpdated;
                }
            }
        }

        private void OnServiceUpdated(object sender, EventArgs e)
        {
            NotifyUpdated();
        }

        /// <summary>
        /// Computed on each read, so it follows any change in Config.SharedDataProjectFolder;
        /// DocReference.GetFullPath builds on it.
        /// </summary>
        public static string DocumentStoreLocation => Path.Combine(Config.SharedDataProjectFolder, "Documents");

        public event EventHandler<EventArgs> Updated;

        private void NotifyUpdated()
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only subscribes here; the database service itself arrives later through
        /// OnDatabaseModuleLoaded, and OnUnloaded removes the same handlers.
        /// </summary>
        public void Load()
        {
            documentDatabaseModule.Loaded += OnDatabaseModuleLoaded;
            documentDatabaseModule.Unloaded += OnDatabaseModuleUnloaded;
        }

        private void OnDatabaseModuleUnloaded(object sender, EventArgs e)
        {
            DocumentsDatabaseService = null;
        }

        private void OnDatabaseModuleLoaded(object sender, EventArgs e)
        {
            // Raising Updated here lets subscribed views such as ObjectDocumentsViewModel reload
            // now that a database is available.
            DocumentsDatabaseService = documentDatabaseModule.DocumentsDatabaseService;
            NotifyUpdated();
        }

        public void OnLoaded()
        {
        }

        public void Unload()
        {
        }

        public void OnUnloaded()
        {
            documentDatabaseModule.Loaded -= OnDatabaseModuleLoaded;
            documentDatabaseModule.Unloaded -= OnDatabaseModuleUnloaded;
        }

        /// <summary>
        /// Copies the file into DocumentStoreLocation\relativeFolder, creating the folder if
        /// needed, and returns the destination path. If a file of the same name already exists
        /// there, it is left as is and its path is returned, so the new content is not copied. For
        /// example, "C:\in\a.pdf" with folder "Plans" gives the store folder plus "Plans\a.pdf".
        /// </summary>
        public async Task<string> AddFileAsync(string path, string relativeFolder)
        {
            var fileName = Path.GetFileName(path);
            var destinationPath = Path.Combine(DocumentStoreLocation, relativeFolder);
            if (!Directory.Exists(destinationPath))
            {
                Directory.CreateDirectory(destinationPath);
            }

            var destination = Path.Combine(destinationPath, fileName);

            if (!File.Exists(destination))
            {
                // The destination was just checked to be absent, so this copy never replaces an
                // existing file.
                await FileHelpers.CopyAsync(path, destination);
            }

            return destination;
        }

        /// <summary>
        /// Asynchronously adds a document reference to the storage.
        /// </summary>
        /// <param name="docReference">The document reference to be added</param>
        /// <param name="associatedObject">The object to which the document reference is associated.</param>
        /// <param name="username">The username of the user who added the document</param>
        /// <param name="checkedBy">The username of the person whom the document was checked by.</param>
        /// <param name="description">A brief description of the document reference</param>
        /// <param name="tagIds">List of tag Id's for the document reference, to allow categorization.</param>
        /// <returns>The database generated ID of the added document reference.</returns>
        public async Task<int> AddDocReferenceAsync(DocReference docReference, IUniqueName associatedObject,
            string username,
            string checkedBy, string description, IEnumerable<int> tagIds)
        {
            // Throws before any work while the database module is not loaded. The add methods use
            // InvalidOperationException; the other database methods use DocumentServiceException.
            if (documentsDatabaseService == null)
            {
                throw new InvalidOperationException("Documents database service is not initialized");
            }

            // docId is the id the database service returns for the stored reference, and it keys
            // both the link and the log below.
            var docId = await documentsDatabaseService.AddDocReferenceAsync(docReference);
            
            // Objects are matched by their Guid. The first time a Guid is seen, an ObjectReference
            // row is created from the object's name and description; otherwise the existing row id
            // is reused.
            var objRef = await documentsDatabaseService.GetObjectReferenceAsync(associatedObject.Id);

            var objRefId = 0;
            if (objRef == null)
            {
                objRefId = await documentsDatabaseService.AddObjectReference(new ObjectReference()
                {
                    Description = associatedObject.Description,
                    ObjectGuid = associatedObject.Id,
                    Name = associatedObject.Name
                });
            }
            else
            {
                objRefId = objRef.Id;
            }

            // The link is added only when none exists for this object and document pair, which
            // matches the composite key set up in DocumentContext.
            var objDoc = await documentsDatabaseService.GetObjectDocument(objRefId, docId);

            if (objDoc == null)
            {
                objDoc = new ObjectDocument(objRefId, docId);
                await documentsDatabaseService.AddObjectDocumentAsync(objDoc);
            }
            
            // The TimeStamp comes from TimeController.UtcNow rather than directly from DateTime.
            var log = new ChangeLog
            {
                DocReferenceId = docId,
                ObjectReferenceId = objRefId,
                Description = description,
                Operator = username,
                CheckedBy = checkedBy,
                TimeStamp = TimeController.UtcNow,
            };

            // The tag links are keyed by log.Id as read after the add call, so they depend on that
            // call having filled in the log's generated id.
            await documentsDatabaseService.AddChangeLogAsync(log);
            await documentsDatabaseService.AddChangeTagsAsync(log.Id, tagIds);
            // Raised only after the log and its tags are stored, so subscribers that reload see
            // the complete record.
            NotifyUpdated();
            return docId;
        }

        /// <summary>
        /// Same sequence as the overload above, but for an ObjectReference whose database id is
        /// already known, so no lookup or creation by Guid happens.
        /// </summary>
        public async Task<int> AddDocReferenceAsync(DocReference docReference, int objectReferenceId,
            string username, string checkedBy, string description, IEnumerable<int> tagIds)
        {
            if (documentsDatabaseService == null)
            {
                throw new InvalidOperationException("Documents database service is not initialized");
            }

            var docId = await documentsDatabaseService.AddDocReferenceAsync(docReference);
            var objDoc = await documentsDatabaseService.GetObjectDocument(objectReferenceId, docId);

            if (objDoc == null)
            {
                objDoc = new ObjectDocument(objectReferenceId, docId);
                await documentsDatabaseService.AddObjectDocumentAsync(objDoc);
            }

            var log = new ChangeLog
            {
                DocReferenceId = docId,
                ObjectReferenceId = objectReferenceId,
                Description = description,
                Operator = username,
                CheckedBy = checkedBy,
                TimeStamp = TimeController.UtcNow,
            };

            await documentsDatabaseService.AddChangeLogAsync(log);
            await documentsDatabaseService.AddChangeTagsAsync(log.Id, tagIds);
            NotifyUpdated();
            return docId;
        }

        /// <summary>
        /// Forwards the delete. Unlike AddDocReferenceAsync it does not raise Updated itself, so
        /// refreshes depend on the database service's own Updated event.
        /// </summary>
        public async Task DeleteDocReferenceAsync(int docReferenceId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            await documentsDatabaseService.DeleteDocReferenceAsync(docReferenceId);
        }

        /// <summary>
        /// Asynchronously retrieves a list of all document references that are not deleted.
        /// </summary>
        /// <returns>List of document references that are not deleted.</returns>
        public Task<List<DocReference>> GetDocReferencesAsync()
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return documentsDatabaseService.GetDocReferencesAsync();
        }

        public Task<List<ChangeLog>> GetChangeLogsAsync()
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return documentsDatabaseService.GetChangeLogsAsync();
        }

        public Task<List<ChangeLog>> GetChangeLogsAsync(Guid objectReferenceId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return documentsDatabaseService.GetChangeLogsAsync(objectReferenceId);
        }

        public async Task<ChangeLog> GetChangeLogAsync(int changeLogId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return await documentsDatabaseService.GetChangeLogAsync(changeLogId);
        }

        public async Task<int> GetChangeLogIdAsync(int documentRefId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return await documentsDatabaseService.GetChangeLogIdAsync(documentRefId);
        }

        /// <summary>
        /// Returns the id given back by the database service. Tags are materialised once with
        /// ToArray and linked only when the list is non-null and non-empty, so a null or empty
        /// tagIds adds no tag rows.
        /// </summary>
        public async Task<int> AddChangeLogAsync(ChangeLog log, IEnumerable<int> tagIds = null)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            var changeLogId = await documentsDatabaseService.AddChangeLogAsync(log);

            if (tagIds != null)
            {
                var ids = tagIds.ToArray();
                if (ids.Any())
                {
                    await documentsDatabaseService.AddChangeTagsAsync(changeLogId, ids);
                }
            }

            return changeLogId;
        }

        public async Task DeleteChangeLogAsync(int changeLogId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            await documentsDatabaseService.DeleteChangeLogAsync(changeLogId);
        }

        /// <summary>
        /// Copies the source file into the store, then records it against associatedObject. The
        /// reference's RelativePath is relativeFolder plus the file name, the same location
        /// AddFileAsync copies to, so GetFullPath later resolves to the copy. Category is left
        /// unset and the new document id is not returned.
        /// </summary>
        public async Task CreateAndAddDocReferenceAsync(string documentSourcePath, string relativeFolder,
            IUniqueName associatedObject, string username, string checkedBy, string description,
            int? pdfPageNumber = null, IEnumerable<int> tagIds = null)
        {
            if (documentsDatabaseService == null)
            {
                throw new InvalidOperationException("Documents database service is not initialized");
            }

            await AddFileAsync(documentSourcePath, relativeFolder);

            var name = Path.GetFileName(documentSourcePath);
            var relativePath = Path.Combine(relativeFolder, name);

            var docReference = new DocReference()
            {
                AddedTimeUtc = TimeController.UtcNow,
                Name = name,
                RelativePath = relativePath,
                PdfPageNumber = pdfPageNumber
            };

            // A null tagIds becomes an empty list here because AddDocReferenceAsync passes its
            // list straight to AddChangeTagsAsync.
            await AddDocReferenceAsync(docReference, associatedObject, username, checkedBy, description,
                tagIds ?? new List<int>());
        }

        /// <summary>
        /// Asynchronously retrieves a list of document references that are associated with a given object.
        /// </summary>
        /// <param name="objectReference">The object reference for which to get the document references.</param>
        /// <returns>List of document references tied to the object reference.</returns>
        public Task<List<DocReference>> GetDocReferencesAsync(Guid objectReference)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return documentsDatabaseService.GetDocReferencesAsync(objectReference);
        }

        /// <summary>
        /// Looks the object up by its Guid, the same key AddDocReferenceAsync uses to decide
        /// whether to create an ObjectReference.
        /// </summary>
        public Task<ObjectReference> GetObjectReferenceAsync(Guid objectReferenceId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return documentsDatabaseService.GetObjectReferenceAsync(objectReferenceId);
        }

        public async Task<int> AddObjectReferenceAsync(ObjectReference objectReference)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return await documentsDatabaseService.AddObjectReference(objectReference);
        }
        
        public async Task<List<Tag>> GetTagsAsync()
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return await documentsDatabaseService.GetTagsAsync();
        }

        public async Task<List<Tag>> GetTagsAsync(int changeLogId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return await documentsDatabaseService.GetTagsAsync(changeLogId);
        }

        public Task<List<Tag>> GetTagsForObjectAsync(Guid objectId)
        {
            if (documentsDatabaseService == null)
            {
                throw new DocumentServiceException("Database Service is not active");
            }

            return documentsDatabaseService.GetTagsForObjectAsync(objectId);
        }
    }
}
