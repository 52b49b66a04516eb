/*
 * Keeps the in-memory list of project File records, backed by a file-system store from
 * FileStoreFactory, and tells subscribers about every change. Adds, updates and removals usually
 * go to the store first (metadata, content or deletion), then change the list, then publish a
 * FileChangeArgs to the change observers and notify anyone waiting on that relative file name.
 * Updates match records by Id, while imports match by content hash, so importing content that is
 * already listed returns the existing id. The library handles each listed file's ConfigChanged
 * event by writing that file's metadata back to the store.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Files.NetworkServices;
using ElleVo.Framework.Framework;
using Helpers = ElleVo.Common.Helpers;

namespace ElleVo.Files
{
    /// <summary>
    /// MEF exports this class under both IFileSyncService and its own type, so an importer of
    /// either contract can receive it.
    /// </summary>
    [Export(typeof(IFileSyncService))]
    [Export(typeof(FileLibrary))]
    internal class FileLibrary : IConfigChanged, IObservable<FileChangeArgs>, IFileSyncService, IObservable<string, string>, IInputFileProcessor
    {
        /// <summary>
        /// Created in the constructor with this library passed in; almost all persistence in the
        /// class goes through it.
        /// </summary>
        private readonly IFileStore database;
        /// <summary>
        /// Most lookups search this list linearly by Id, Hash or relative file name.
        /// </summary>
        private readonly List<File> items;
        /// <summary>
        /// Every read and write of this list happens under a lock on the list itself.
        /// </summary>
        private readonly List<IObserver<FileChangeArgs>> changeObservers;
        /// <summary>
        /// The key is the relative file name exactly as passed to Subscribe, and the dictionary
        /// compares keys case-sensitively.
        /// </summary>
        private readonly Dictionary<string, List<IObserver<string>>> fileRequestObservers;

        public FileLibrary()
        {
            changeObservers = new List<IObserver<FileChangeArgs>>();
            fileRequestObservers = new Dictionary<string, List<IObserver<string>>>();
            items = new List<File>();

            database = FileStoreFactory.CreateFileStore(this, FileStoreType.FileSystem);
        }

        public void Initialize()
        {
            database.Initialize();
        }

        public IReadOnlyList<File> Items => items;

        /// <summary>
        /// Matches incoming files by Id; a match copies fields through UpdateFrom and a new file
        /// goes through Add(File), so this method itself writes nothing to the store.
        /// </summary>
        public void AddOrUpdate(IEnumerable<File> itemsToAddOrUpdate)
        {
            foreach (var item in itemsToAddOrUpdate)
            {
                var i = items.FirstOrDefault(s => s.Id == item.Id);

                if (i != null) // update file
                    i.UpdateFrom(item);
                else
                    Add(item);
            }
        }

        public File CreateFile(Guid id, string hash) => new File(id, hash, database);
        public File CreateFile(Guid id, string hash, System.Xml.Linq.XElement element) => new File(id, hash, database, element);

        /// <summary>
        /// Clears the list without publishing removals and resets LastModified, which nothing else
        /// in this class sets, to the Unix origin.
        /// </summary>
        public void Cleanup()
        {
            database?.Cleanup();
            items.Clear();
            LastModified = Common.Time.Constants.UnixOrigin;
        }

        /// <summary>
        /// Wraps the bytes in a MemoryStream and takes the stream path, which stores metadata, then
        /// content, then lists the item.
        /// </summary>
        public void Add(File item, byte[] content)
        {
            using var stream = new MemoryStream(content);
            Add(item, stream);
        }

        /// <summary>
        /// If either store write throws, the item is never added to the list and no change is
        /// published.
        /// </summary>
        private void Add(File item, Stream stream)
        {
            if (item == null)
                throw new ArgumentNullException();

            database.WriteMetaData(item);
            database.WriteFile(item, stream);
            Add(item);
        }

        /// <summary>
        /// Writes only metadata, for content that already exists on disk.
        /// </summary>
        private void AddMeta(File item)
        {
            if (item == null)
                throw new ArgumentNullException();

            database.WriteMetaData(item);
            Add(item);
        }

        /// <summary>
        /// Writes metadata, then Update publishes the item as Updated even when its Id is not in
        /// the list.
        /// </summary>
        public void UpdateMeta(File item)
        {
            if (item == null)
                throw new ArgumentNullException();

            database.WriteMetaData(item);
            Update(item);
        }

        /// <summary>
        /// Finds the target by case-insensitive relative name; First throws
        /// InvalidOperationException when there is no match. The File's own Hash is left unchanged,
        /// so FileSyncService.UpdateItem sets it after calling Replace.
        /// </summary>
        public async Task ReplaceAsync(string fileNameRelativeToProject, byte[] content)
        {
            var saveLocalFn = fileNameRelativeToProject;
            var i = Files.First(s => s.FileNameRelativeToProjectRoot.ToLowerInvariant() == saveLocalFn.ToLowerInvariant());
            var hash = GetHashString(content);
            await database.ReplaceFileAsync(i, content, hash);
        }

        public void Replace(string fileNameRelativeTOProject, byte[] content)
        {
            var saveLocalFn = fileNameRelativeTOProject;
            var i = Files.First(s => s.FileNameRelativeToProjectRoot.ToLowerInvariant() == saveLocalFn.ToLowerInvariant());
            var hash = GetHashString(content);
            database.ReplaceFile(i, content, hash);
        }

        public async Task AddAsync(File item, byte[] content)
        {
            if (item == null)
                throw new ArgumentNullException();

            using var stream = new MemoryStream(content);
            await AddAsync(item, stream);
        }

        /// <summary>
        /// Unlike the synchronous path, this lists and publishes the item before its content is
        /// written, and it writes no metadata.
        /// </summary>
        public async Task AddAsync(File item, Stream stream)
        {
            if (item == null)
                throw new ArgumentNullException();

            Add(item);
            await database.WriteFileAsync(item, stream);
        }

        /// <summary>
        /// No duplicate-Id check is made here, so callers such as AddOrUpdate and AddFile look the
        /// file up first.
        /// </summary>
        private void Add(File item)
        {
            if (item == null)
                throw new ArgumentNullException();

            // An ignored name returns silently; when called from Add(item, stream), the store
            // writes have already happened, so the file is stored but not listed.
            if (InputFileWatcherService.IsIgnored(item.FileNameRelativeToProjectRoot))
            {
                return;
            }


            items.Add(item);
            item.ConfigChanged += OnFileUpdated;
            // FileChangeArgs takes the added, updated and removed lists in that order.
            PublishChanged(new FileChangeArgs(new List<File> { item }, new List<File>(), new List<File>()));
            NotifyFileIdExists(item.FileNameRelativeToProjectRoot);
        }

        /// <summary>
        /// Failures are traced and swallowed, so whoever raised ConfigChanged does not see the
        /// exception.
        /// </summary>
        private void OnFileUpdated(object sender, EventArgs e)
        {
            if (sender is File file)
            {
                try
                {
                    UpdateMeta(file);
                }
                catch (Exception)
                {
                    System.Diagnostics.Trace.WriteLine("Error updating metadata on file updated");
                }
            }
        }

        /// <summary>
        /// Publishes the instance that was passed in, not the listed copy it updated.
        /// </summary>
        private void Update(File item)
        {
            if (item == null)
                throw new ArgumentNullException();

            var found = items.FirstOrDefault(s => s.Id == item.Id);
            if (found != null)
            {
                found.UpdateFrom(item);
            }

            PublishChanged(new FileChangeArgs(new List<File>(), new List<File> { item }, new List<File>()));
            NotifyFileIdExists(item.FileNameRelativeToProjectRoot);
        }

        /// <summary>
        /// Returns the listed file whose Hash equals the hash of these bytes, or null.
        /// </summary>
        public File GetIfExists(byte[] content)
        {
            var found = GetHashString(content);
            return items.FirstOrDefault(s => s.Hash == found);
        }

        /// <summary>
        /// The hash is the Base64 text of the digest that Helpers.MyMD5 computes, so equal bytes
        /// always give equal strings.
        /// </summary>
        public static string GetHashString(byte[] content)
        {
            return Convert.ToBase64String(Helpers.MyMD5.Create().ComputeHash(content));
        }

        public void Remove(File item)
        {
            if (item == null)
                throw new ArgumentNullException();

            database.DeleteFile(item);
            item.ConfigChanged -= OnFileUpdated;
            RemoveLocal(item);
        }

        /// <summary>
        /// Same as Remove, except that ConfigChanged is detached only inside RemoveLocal.
        /// </summary>
        public async Task RemoveAsync(File item)
        {
            if (item == null)
                throw new ArgumentNullException();

            database.DeleteFile(item);
            RemoveLocal(item);
        }

        /// <summary>
        /// Publishes a removal only when the item was actually in the list, so a second removal of
        /// the same item is silent.
        /// </summary>
        private void RemoveLocal(File item)
        {
            if (items.Contains(item))
            {
                items.Remove(item);
                item.ConfigChanged -= OnFileUpdated;
                PublishChanged(new FileChangeArgs(new List<File>(), new List<File>(), new List<File> { item }));
            }
        }

        public event EventHandler<EventArgs> ConfigChanged;

        public void NotifyConfigChanged()
        {
            ConfigChanged?.Invoke(this, EventArgs.Empty);
        }

        public DateTimeOffset LastModified { get; private set; }

        /// <summary>
        /// Adding the same observer twice keeps one entry; the returned UnSubscriber works on the
        /// shared list.
        /// </summary>
        public IDisposable Subscribe(IObserver<FileChangeArgs> observer)
        {
            lock (changeObservers)
            {
                if (!changeObservers.Contains(observer))
                    changeObservers.Add(observer);

                return new UnSubscriber<FileChangeArgs>(changeObservers, observer);
            }
        }

        private void PublishChanged(FileChangeArgs items)
        {
            lock (changeObservers)
            {
                // Iterating a snapshot lets an observer unsubscribe inside OnNext; the lock stays
                // held while callbacks run.
                foreach (var observer in changeObservers.ToArray())
                    observer.OnNext(items);
            }
        }

        // IFileSyncService implmentation
        public IEnumerable<IFile> Files => Items;

        /// <summary>
        /// Any failure, including an empty relative name or a missing file, is traced and returns
        /// Guid.Empty. The file is read once to hash it and again to store it. For example,
        /// importing a.txt and then b.txt with identical bytes returns a.txt's id the second time,
        /// and b.txt is never listed.
        /// </summary>
        public Guid AddFile(string fileName)
        {
            try
            {
                var relativeFileName = Helpers.FileHelpers.RelativePathTo(Config.RootProjectFolder, fileName);
                if (string.IsNullOrWhiteSpace(relativeFileName))
                    throw new Exception("Invalid Filename");
                // The existence check and reads use the path resolved against the project root.
                var fullFileName = Path.Combine(Config.RootProjectFolder, relativeFileName);
                if (!System.IO.File.Exists(fullFileName))
                    throw new Exception($"File {relativeFileName} not found");

                string hash = null;

                using (var stream = System.IO.File.OpenRead(fullFileName))
                {
                    using var content = new MemoryStream();
                    stream.CopyTo(content);
                    byte[] blobContent = content.ToArray();
                    hash = GetHashString(blobContent);
                }

                var found = items.FirstOrDefault(s => s.Hash == hash);
                if (found != null)
                    return found.Id;

                // The id comes from rootGuid and the relative name through GuidUtility.Create.
                var f = CreateFile(GetDeterministicId(relativeFileName), hash);
                f.FileNameRelativeToProjectRoot = relativeFileName;

                using (var stream = System.IO.File.OpenRead(fullFileName))
                {
                    Add(f, stream);
                }

                return f.Id;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error adding file to file service: " + ex.Message + ". " + ex.StackTrace);
                return Guid.Empty;
            }
        }

        /// <summary>
        /// Reads the stream from its current position to the end and reuses the copied bytes for
        /// both hashing and storing; unlike the overload above, it does not check that a file
        /// exists.
        /// </summary>
        public Guid AddFile(string fileName, Stream stream)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fileName))
                    throw new Exception("Invalid Filename");
               

                string hash = null;

                var relativeFileName = Helpers.FileHelpers.RelativePathTo(ElleVo.Common.Config.RootProjectFolder, fileName);


                using (var content = new MemoryStream())
                {
                    stream.CopyTo(content);
                    byte[] blobContent = content.ToArray();
                    hash = GetHashString(blobContent);

                    var found = items.FirstOrDefault(s => s.Hash == hash);
                    if (found != null)
                        return found.Id;

                    var f = CreateFile(GetDeterministicId(relativeFileName), hash);
                    f.FileNameRelativeToProjectRoot = relativeFileName;
                    Add(f, blobContent);

                    return f.Id;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error adding file to file service: " + ex.Message
                    + ". " + ex.StackTrace);
                return Guid.Empty;
            }
        }

        private static Guid GetDeterministicId(string fileName)
        {
            return Helpers.GuidUtility.Create(
                rootGuid,
                fileName);
        }

        /// <summary>
        /// This value is the namespace passed into GuidUtility.Create for every file id, so
        /// changing it would change every derived id.
        /// </summary>
        private static readonly Guid rootGuid = new Guid("C817A641-FCD0-41CA-B77F-2116BCE9B926");

        public IFile GetFile(Guid id) => Files.FirstOrDefault(s => s.Id == id);
        public IFile GetFile(string hash) => Files.FirstOrDefault(s => s.Hash == hash);

        /// <summary>
        /// UnSubscriber removes the observer from that name's list, but the dictionary key stays
        /// behind even when the list becomes empty.
        /// </summary>
        public IDisposable Subscribe(string fileName, IObserver<string> observer)
        {
            lock (fileRequestObservers)
            {
                if (fileRequestObservers.TryGetValue(fileName, out var observers))
                {
                    if (!observers.Contains(observer))
                        observers.Add(observer);
                }
                else
                {
                    observers = new List<IObserver<string>> { observer };
                    fileRequestObservers.Add(fileName, observers);
                }
                return new UnSubscriber<string>(observers, observer);
            }
        }

        /// <summary>
        /// Runs after every Add and Update, passing the relative name to the observers registered
        /// for exactly that name.
        /// </summary>
        private void NotifyFileIdExists(string fileName)
        {
            lock (fileRequestObservers)
            {
                if (!fileRequestObservers.TryGetValue(fileName, out var observers))
                    return;
                foreach (var observer in observers.ToArray())
                {
                    observer.OnNext(fileName);
                }
            }
        }

        /// <summary>
        /// Returns early when a metadata file exists and allowUpdate is false. Otherwise there are
        /// three outcomes: if no entry has this relative name, a metadata-only file is added; if an
        /// entry exists and no listed file has the new hash, its Hash is updated and RowVersion is
        /// cleared; if some file already has this hash, nothing happens. The condition on the
        /// update branch reduces to found == null, so allowUpdate does not affect it. Name matching
        /// here is case-sensitive.
        /// </summary>
        public void AddMetaDataForFile(string fullPathToFile, bool allowUpdate = false)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(fullPathToFile))
                {
                    throw new Exception("Invalid Filename");
                }
                if (!System.IO.File.Exists(fullPathToFile))
                {
                    throw new Exception($"File {fullPathToFile} not found");
                }
                //Make sure the directory of this file exists
                var dir = Path.GetDirectoryName(fullPathToFile);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                if (System.IO.File.Exists(FileSystemStorage.GetMetaName(fullPathToFile)) && !allowUpdate)
                {
                    return;
                }


                string hash = null;

                using (var stream = System.IO.File.OpenRead(fullPathToFile))
                {
                    using var content = new MemoryStream();
                    stream.CopyTo(content);
                    byte[] blobContent = content.ToArray();
                    hash = GetHashString(blobContent);
                }

                var relativeFileName = Helpers.FileHelpers.RelativePathTo(Config.RootProjectFolder, fullPathToFile);

                var found = items.FirstOrDefault(s => s.Hash == hash);
                var exists = items.FirstOrDefault(s => s.FileNameRelativeToProjectRoot == relativeFileName);

                if (exists == null)
                {
                    System.Diagnostics.Trace.Write($"Add metadata for {relativeFileName}. With new hash: {hash}");
                    var f = CreateFile(GetDeterministicId(relativeFileName), hash);
                    f.FileNameRelativeToProjectRoot = relativeFileName;
                    AddMeta(f);
                }
                else if ((found == null && allowUpdate) || found == null)//exists but hash changed i.e local or server version updated or added
                {
                    System.Diagnostics.Trace.Write($"Found Matching filename entry for {exists.FileNameRelativeToProjectRoot}. Updating with new hash: {hash}");
                    exists.Hash = hash;
                    // The empty RowVersion makes FileSyncService.OnNext treat the published update
                    // as needing a sync.
                    exists.RowVersion = string.Empty;
                    UpdateMeta(exists);
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error adding file metadata to file service: " + ex.Message
                                                   + ". " + ex.StackTrace);
            }
        }

        /// <summary>
        /// Deletes only the metadata, not the content, then unlists the file and publishes its
        /// removal.
        /// </summary>
        public void RemoveFileReference(string fullPath)
        {
            var relativePath = Helpers.FileHelpers.RelativePathTo(Config.RootProjectFolder, fullPath);
            var exists = items.FirstOrDefault(s => s.FileNameRelativeToProjectRoot == relativePath);
            if (exists != null)
            {
                database.DeleteMeta(relativePath);

                RemoveLocal(exists);
            }
        }

        /// <summary>
        /// Returns the store's result unchanged; FileSyncService deletes the old metadata only when
        /// this returns true.
        /// </summary>
        public bool Rename(File found, string networkItemFileName)
        {
            return database.Rename(found, networkItemFileName);
        }

        public void DeleteMeta(string foundFileNameRelativeToProjectRoot)
        {
            database.DeleteMeta(foundFileNameRelativeToProjectRoot);
        }
    }
}
