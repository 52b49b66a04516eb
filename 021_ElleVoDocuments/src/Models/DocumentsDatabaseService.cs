/*
 * Reads and writes document references, object references, the links between them, change logs and
 * tags through Entity Framework. Each public method opens its own DocumentContext from
 * ConnectionProvider and Config.ProjectName, runs one query or save, and disposes the context
 * before returning, so entities come back detached and only relations named in Include are loaded
 * by the query. SetConnectionProvider must run before any other call, because every context is
 * built from that provider. Deletions set a Deleted flag instead of removing rows, and most list
 * queries filter on that flag. Subscribers to Updated are told after an object-document link is
 * added through AddObjectDocumentReference and after a change log is deleted.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.DatabaseConnection.Models;

namespace ElleVo.Documents.Models
{
    internal class DocumentsDatabaseService : IDocumentsDatabaseService
    {
        public IConnectionProvider ConnectionProvider { get; private set; }

        /// <summary>
        /// The value is stored as given, without checks; every later call builds its context from
        /// whatever provider was set last.
        /// </summary>
        public void SetConnectionProvider(IConnectionProvider value)
        {
            ConnectionProvider = value;
        }

        /// <summary>
        /// The returned Id is read after SaveChangesAsync, once Entity Framework has written the
        /// stored key back into the entity.
        /// </summary>
        public async Task<int> AddDocReferenceAsync(DocReference docReference)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                context.Documents.Add(docReference);
                await context.SaveChangesAsync();
                return docReference.Id;
            }
        }

        /// <summary>
        /// Does the same insert as AddObjectDocumentAsync, but also raises Updated once the context
        /// is disposed and the save has completed.
        /// </summary>
        public async Task AddObjectDocumentReference(ObjectDocument objDoc)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                context.ObjectDocuments.Add(objDoc);
                await context.SaveChangesAsync();
            }

            NotifyUpdated();
        }

        /// <summary>
        /// Returns an empty list when no object has the given guid, rather than null.
        /// </summary>
        public async Task<List<DocReference>> GetDocReferencesAsync(Guid objectReference)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var objectReferenceModel =
                    await context.Objects.FirstOrDefaultAsync(s => s.ObjectGuid == objectReference);

                if (objectReferenceModel == null)
                {
                    return await Task.FromResult(new List<DocReference>());
                }
                
                await context.ObjectDocuments
                    .Where(s => s.ObjectReferenceId == objectReferenceModel.Id).ToListAsync();

                // Keeps documents that have at least one ObjectDocument link to the object's
                // numeric Id. Unlike the parameterless overload, documents flagged Deleted are not
                // filtered out here.
                return await context.Documents
                    .Include(s => s.ObjectDocuments)
                    .Where(d => d.ObjectDocuments.FirstOrDefault(s => s.ObjectReferenceId == objectReferenceModel.Id) != null)
                    .ToListAsync();
            }
        }
        
        /// <summary>
        /// Only documents whose Deleted flag is false are returned.
        /// </summary>
        public async Task<List<DocReference>> GetDocReferencesAsync()
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                return await context.Documents.Where(s => !s.Deleted).ToListAsync();
            }
        }

        /// <summary>
        /// Loads the document and object of each non-deleted change log, so callers can read them
        /// after the context is gone.
        /// </summary>
        public async Task<List<ChangeLog>> GetChangeLogsAsync()
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                return await context.Changes
                    .Include(s => s.DocReference)
                    .Include(s => s.ObjectReference)
                    .Where(s => !s.Deleted)
                    .ToListAsync();
            }
        }

        /// <summary>
        /// Only DocReference is loaded here, not ObjectReference. An unknown guid gives an empty
        /// list.
        /// </summary>
        public async Task<List<ChangeLog>> GetChangeLogsAsync(Guid objectReferenceId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var objectReferenceModel =
                    await context.Objects.FirstOrDefaultAsync(s => s.ObjectGuid == objectReferenceId);

                if (objectReferenceModel == null)
                {
                    return await Task.FromResult(new List<ChangeLog>());
                }
                
                return await context.Changes
                    .Include(s => s.DocReference)
                    .Where(s => s.ObjectReferenceId == objectReferenceModel.Id && !s.Deleted)
                    .ToListAsync();
            }
        }
        
        /// <summary>
        /// Looks up by Id without checking Deleted, so a deleted log is still returned. The result
        /// is null when no row matches, and its tags are loaded along with it.
        /// </summary>
        public async Task<ChangeLog> GetChangeLogAsync(int changeLogId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                return await context.Changes
                    .Include(s => s.DocReference)
                    .Include(s => s.ObjectReference)
                    .Include(s => s.ChangeTags)
                    .FirstOrDefaultAsync(s => s.Id == changeLogId);
            }
        }

        /// <summary>
        /// Takes the first change log that points at the document. It returns 0 when there is none,
        /// so callers must treat 0 as "not found".
        /// </summary>
        public async Task<int> GetChangeLogIdAsync(int docRefId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var log = await context.Changes
                    .FirstOrDefaultAsync(s => s.DocReferenceId == docRefId);

                if (log != null)
                {
                    return log.Id;
                }
            }
            return 0;
        }

        /// <summary>
        /// Soft delete: the row stays and only its flag changes. An unknown id is ignored, and
        /// Updated is not raised.
        /// </summary>
        public async Task DeleteDocReferenceAsync(int docReferenceId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var dr = await context.Documents.FirstOrDefaultAsync(s => s.Id == docReferenceId);
                if (dr != null)
                {
                    dr.Deleted = true;
                    await context.SaveChangesAsync();
                }
            }
        }

        /// <summary>
        /// The log and its tag links are flagged in the same context, so one SaveChangesAsync
        /// writes both. Updated fires only when the log exists.
        /// </summary>
        public async Task DeleteChangeLogAsync(int changeLogId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var log = await context.Changes.FirstOrDefaultAsync(s => s.Id == changeLogId);
                if (log != null)
                {
                    log.Deleted = true;
                    DeleteChangeTags(context, changeLogId);
                    await context.SaveChangesAsync();
                    NotifyUpdated();
                }
            }
        }

        /// <summary>
        /// ToArray loads the links before the loop changes them. The flags are only tracked here,
        /// and the caller's SaveChangesAsync persists them.
        /// </summary>
        private void DeleteChangeTags(DocumentContext context, int changeLogId)
        {
            foreach (var changeTag in context.ChangeTags.Where(s => s.ChangeLogId == changeLogId).ToArray())
            {
                changeTag.Deleted = true;
            }
        }

        /// <summary>
        /// Returns null for an unknown guid, and does not look at the Deleted flag.
        /// </summary>
        public async Task<ObjectReference> GetObjectReferenceAsync(Guid objectReferenceId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                return await context.Objects.FirstOrDefaultAsync(s => s.ObjectGuid == objectReferenceId);
            }
        }

        /// <summary>
        /// Returns the key Entity Framework assigned during the save.
        /// </summary>
        public async Task<int> AddObjectReference(ObjectReference objectReference)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                context.Objects.Add(objectReference);
                await context.SaveChangesAsync();
                return objectReference.Id;
            }
        }
        
        /// <summary>
        /// Note the argument order: object id first, then document id. The result is null when no
        /// link exists.
        /// </summary>
        public async Task<ObjectDocument> GetObjectDocument(int objectId, int documentId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
               return await context.ObjectDocuments
                   .FirstOrDefaultAsync(s=>s.DocReferenceId==documentId && s.ObjectReferenceId==objectId);
            }
        }

        public async Task AddObjectDocumentAsync(ObjectDocument objDoc)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                context.ObjectDocuments.Add(objDoc);
                await context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Returns the new log's Id, which callers such as AddChangeTagsAsync need to attach tags.
        /// </summary>
        public async Task<int> AddChangeLogAsync(ChangeLog log)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                context.Changes.Add(log);
                await context.SaveChangesAsync();
                return log.Id;
            }
        }

        public async Task AddTagAsync(Tag tag)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                context.Tags.Add(tag);
                await context.SaveChangesAsync();
            }
        }

        public async Task<Tag> GetTagAsync(int tagId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                return await context.Tags.FirstOrDefaultAsync(s => s.Id == tagId);
            }
        }

        public async Task<List<Tag>> GetTagsAsync()
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                return await context.Tags.Where(s => !s.Deleted).ToListAsync();
            }
        }

        /// <summary>
        /// Filters on the link's Deleted flag only; a Tag flagged Deleted is still returned if its
        /// link is active.
        /// </summary>
        public async Task<List<Tag>> GetTagsAsync(int changeLogId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var tags = await context.ChangeTags
                    .Where(s => s.ChangeLogId == changeLogId && !s.Deleted)
                    .Include(s => s.Tag)
                    .Select(s => s.Tag)
                    .ToListAsync();

                return tags;
            }
        }

        /// <summary>
        /// Ignores deleted objects and deleted logs, then runs one tag query per log and appends
        /// the results. For example, two logs tagged {1,2} and {2,3} yield four entries, with tag 2
        /// appearing twice.
        /// </summary>
        public async Task<List<Tag>> GetTagsForObjectAsync(Guid objectId)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                var result = new List<Tag>();
                var objectRef =
                    await context.Objects.FirstOrDefaultAsync(s => s.ObjectGuid == objectId && !s.Deleted);

                if (objectRef != null)
                {
                    var logs = await context.Changes
                        .Where(s => s.ObjectReferenceId == objectRef.Id && !s.Deleted)
                        .ToListAsync();

                    foreach (var log in logs)
                    {
                        var tags = await context.ChangeTags
                            .Include(s => s.Tag)
                            .Where(s => s.ChangeLogId == log.Id && !s.Deleted)
                            .Select(s => s.Tag)
                            .ToListAsync();
                        result.AddRange(tags);
                    }
                }

                return result;
            }
        }

        
        /// <summary>
        /// The ids are enumerated once, and one new link is added per id, even for a repeated id
        /// and without checking for existing links. All links are written in a single save; an
        /// empty sequence saves nothing.
        /// </summary>
        public async Task AddChangeTagsAsync(int changeLogId, IEnumerable<int> tagIds)
        {
            using (var context = DocumentContext.Create(ConnectionProvider, Config.ProjectName))
            {
                foreach (var tagId in tagIds.ToArray())
                {
                    context.ChangeTags.Add(new ChangeTag(tagId, changeLogId));
                }
                await context.SaveChangesAsync();
            }
        }
        
        /// <summary>
        /// Raised through NotifyUpdated after the awaited save, on whatever thread resumes the
        /// method; handlers run before the calling task completes.
        /// </summary>
        public event EventHandler<EventArgs> Updated;

        private void NotifyUpdated()
        {
            // The null-conditional call does nothing when there are no subscribers.
            Updated?.Invoke(this, EventArgs.Empty);
        }
    }
}
