/*
 * Links FileLibrary to shared-asset network sync. Local changes arrive through OnNext and schedule
 * a sync; remote broadcasts arrive through OnRemoteChange and schedule one after a delay from
 * Extensions.Random. Each sync job runs SharedAssetSync.DoSync, which is given this object and,
 * through its IAssetSyncService role, can use LocalItems and methods such as AddItem, UpdateItem
 * and RemoveItem. Two lists guarded by syncLock carry state between these paths: ids added locally
 * since the last sync, which CanRemoveItem refuses to remove, and ids removed locally, which wait
 * until NotifyItemRemoved confirms them. Load subscribes and starts the first sync; Unload undoes
 * the subscriptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using ElleVo.Common;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using Helpers = ElleVo.Common.Helpers;

namespace ElleVo.Files.NetworkServices
{
    internal class FileSyncService : ReliableDataLink, IAssetSyncService, IObserver<FileChangeArgs>, IUpdateBlobs
    {
        private static readonly Guid FileTypeId = new Guid("3BFE3C2F-E635-4DCE-881A-32E5FAC33894");
        private static readonly Guid ServiceId = new Guid("A5645B2D-C175-425E-ABBA-B3EFA0505B9C");
        private const string FilesTypeNameSpace = "files";
        private readonly FileLibrary fileService;
        private readonly IWebServiceController navViewNetworkService;
        private readonly object syncLock;
        /// <summary>
        /// Ids removed locally whose removal has not yet been confirmed through NotifyItemRemoved.
        /// </summary>
        private readonly List<Guid> itemsToRemove;
        /// <summary>
        /// Ids added locally since the last completed sync; DoSync clears them only if
        /// SharedAssetSync.DoSync returns without throwing.
        /// </summary>
        private List<Guid> addedItems = new List<Guid>();
        private IDisposable token;

        /// <summary>
        /// Create a new subscription service
        /// </summary>
        public FileSyncService(FileLibrary fileService, IWebServiceController navViewNetworkService)
            : base(navViewNetworkService.JobRunner)
        {
            this.fileService = fileService;
            this.navViewNetworkService = navViewNetworkService;
            syncLock = new object();
            itemsToRemove = new List<Guid>();
            // A new random id for each instance lets OnRemoteChange ignore broadcasts that carry
            // this instance as the sender.
            LocalServiceId = Guid.NewGuid();
        }

        public override Guid Id => ServiceId;
        public override string Name => "Files Service";
        public override string Description => "Files Service";

        public Guid AssetTypeId => FileTypeId;
        public string AssetTypeNamespace => FilesTypeNameSpace;

        public Guid LocalServiceId { get; }

        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                // Takes a snapshot with ToArray, then skips files whose Exists is false.
                foreach (var fileSpec in fileService.Items.ToArray())
                {
                    if (!fileSpec.Exists)
                        continue;
                    yield return new FileAsset(fileSpec);
                }
            }
        }

        public IEnumerable<Guid> ItemsToRemove => itemsToRemove;

        public void OnRemoteChange(string channel, Guid sender)
        {
            if (sender == LocalServiceId)
                return;

            LoadTimer(Extensions.Random(TimeSpan.FromMilliseconds(500)));
        }

        /// <summary>
        /// Subscribes to local changes and to the asset-type pub/sub namespace, then starts a sync
        /// with no delay.
        /// </summary>
        public void Load()
        {
            token = fileService.Subscribe(this);
            navViewNetworkService.PubSubClient.Subscribe<Guid>(navViewNetworkService.GetNamespace(AssetTypeNamespace), OnRemoteChange);

            LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            token?.Dispose();
            navViewNetworkService.PubSubClient.Unsubscribe(navViewNetworkService.GetNamespace(AssetTypeNamespace));
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            lastMessage = "Synchronize files.";
            lastUpdateTime = TimeController.SystemNow;
            SharedAssetSync.DoSync(this, navViewNetworkService, cancellationToken);
            NotifySynchronizationEnding();
        }

        protected override Job CreateJob()
        {
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }

        public void NotifySynchronizationStarting()
        {
        }

        public void NotifySynchronizationEnding()
        {
            lock (syncLock)
            {
                addedItems.Clear();
            }
        }

        public void NotifyItemRemoved(Guid id)
        {
            lock (syncLock)
            {
                itemsToRemove.Remove(id);
            }
        }

        public void NotifyItemUpdating(Guid id)
        {
            var fileModel = fileService.Items.FirstOrDefault(i => i.Id == id);
        }

        /// <summary>
        /// After RowVersion is set, the file's change notification is raised. If that reaches
        /// FileLibrary.OnFileUpdated, the Updated event it publishes carries a non-empty
        /// RowVersion, so OnNext does not schedule another sync.
        /// </summary>
        public void NotifyItemUpdated(Guid id, string version)
        {
            var fileModel = fileService.Items.FirstOrDefault(i => i.Id == id);
            if (fileModel != null)
            {
                fileModel.RowVersion = version;
                fileModel.NotifyConfigChanged();
            }
        }

        public bool CanAddItem(Guid id)
        {
            return true;
        }

        /// <summary>
        /// Ignores ids that are already listed and paths that resolve outside the project root.
        /// With no blobs, nothing is stored. A failed download returns null, Add then throws on the
        /// null array, and the catch traces the error.
        /// </summary>
        public void AddItem(SharedAsset item)
        {
            try
            {
                if (fileService.Items.FirstOrDefault(i => i.Id == item.Id) != null) return;

                var id = item.Id;
                var fileHash = (string)item.Element.Element("Hash");
                var newFile = fileService.CreateFile(id, fileHash, item.Element);
                if (!IsInsideProjectRoot(newFile.FileNameRelativeToProjectRoot))
                {
                    System.Diagnostics.Trace.WriteLine("Ignoring network file outside project folder: " + newFile.FileNameRelativeToProjectRoot);
                    return;
                }
                newFile.RowVersion = item.Version;
                if (item.Blobs != null && item.Blobs.Any())
                {
                    var fileData = DownloadFile(item.Blobs.First());
                    fileService.Add(newFile, fileData);
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to add new file from network: " + e.Message);
            }
        }

        /// <summary>
        /// Refuses removal of ids added locally since the last sync ended. For example, a file
        /// imported just before a remote removal is processed is kept.
        /// </summary>
        public bool CanRemoveItem(Guid id)
        {
            lock (syncLock)
            {
                if (addedItems.Contains(id))
                    return false;
            }

            return true;
        }

        public void RemoveItem(Guid id)
        {
            var fileModel = fileService.Items.FirstOrDefault(i => i.Id == id);
            if (fileModel != null)
            {
                fileService.Remove(fileModel);
            }
        }

        /// <summary>
        /// Renames first, deleting the old metadata only if the rename succeeds, then replaces the
        /// content under the new name when the hashes differ. Finally it writes metadata and raises
        /// the change notification. If the download fails, the old Hash is kept, so a later sync
        /// still sees a mismatch.
        /// </summary>
        public void UpdateItem(SharedAsset item)
        {
            try
            {
                var found = fileService.Items.FirstOrDefault(i => i.Id == item.Id);
                if (found != null)
                {
                    var id = item.Id;
                    var hash = (string)item.Element.Element("Hash");
                    var tmpNew = fileService.CreateFile(id, hash, item.Element);
                    if (!IsInsideProjectRoot(tmpNew.FileNameRelativeToProjectRoot))
                    {
                        System.Diagnostics.Trace.WriteLine("Ignoring network file outside project folder: " + tmpNew.FileNameRelativeToProjectRoot);
                        return;
                    }
                    found.RowVersion = item.Version;
                    if (found.FileNameRelativeToProjectRoot != tmpNew.FileNameRelativeToProjectRoot)
                    {
                        if (fileService.Rename(found, tmpNew.FileNameRelativeToProjectRoot))
                        {
                            fileService.DeleteMeta(found.FileNameRelativeToProjectRoot);
                            found.FileNameRelativeToProjectRoot = tmpNew.FileNameRelativeToProjectRoot;
                        }
                    }
                    if (found.Hash != tmpNew.Hash)
                    {//Hash Updated

                        var fileData = DownloadFile(item.Blobs.First());
                        if (fileData != null)
                        {
                            fileService.Replace(tmpNew.FileNameRelativeToProjectRoot, fileData);
                            found.Hash = tmpNew.Hash;
                        }
                    }

                    fileService.UpdateMeta(found);
                    found.NotifyConfigChanged();
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.WriteLine("Failed to update file from network: " + e.Message);
            }
        }

        public bool UploadsLicensed => true;

        /// <summary>
        /// Added files are recorded in addedItems. A sync is scheduled 500 ms later when any added
        /// or updated file has an empty RowVersion, or when anything is removed. For example, an
        /// update that only carries a new RowVersion schedules nothing.
        /// </summary>
        public void OnNext(FileChangeArgs value)
        {
            var requiresSync = false;
            foreach (var item in value.Added)
            {
                lock (syncLock)
                {
                    addedItems.Add(item.Id);
                }

                if (string.IsNullOrWhiteSpace(item.RowVersion))
                {
                    requiresSync = true;
                }
            }

            foreach (var item in value.Updated)
            {
                if (string.IsNullOrWhiteSpace(item.RowVersion))
                {
                    requiresSync = true;
                }
            }

            foreach (var item in value.Removed)
            {
                lock (syncLock)
                {
                    itemsToRemove.Add(item.Id);
                }

                requiresSync = true;
            }

            if (requiresSync)
            {
                LoadTimer(TimeSpan.FromMilliseconds(500));
            }
        }

        public void OnError(Exception error)
        {
        }

        public void OnCompleted()
        {
        }

        public void DownloadFiles(IReadOnlyList<IDbBlob> blobs)
        {

        }

        /// <summary>
        /// Returns null instead of throwing when the blob cannot be read.
        /// </summary>
        private byte[] DownloadFile(IDbBlob blob)
        {
            byte[] fileData = null;
            try
            {
                using var stream = blob.CreateStream();
                using var copy = new MemoryStream();

                System.Diagnostics.Trace.WriteLine("Downloading " + blob.FileName);
                stream.CopyTo(copy);
                fileData = copy.ToArray();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error downloading file " + blob.FileName + " : " + ex.GetBaseException().Message);
            }
            return fileData;
        }

        /// <summary>
        /// Appending a separator stops a sibling folder such as C:\proj2 from matching the root
        /// C:\proj. For example, ..\other\x.txt resolves to C:\other\x.txt, which does not start
        /// with C:\proj\, so the result is false. An empty root falls back to the current
        /// directory.
        /// </summary>
        private static bool IsInsideProjectRoot(string relativeFileName)
        {
            if (string.IsNullOrWhiteSpace(relativeFileName))
                return false;
            var root = Path.GetFullPath(string.IsNullOrEmpty(Config.RootProjectFolder) ? "." : Config.RootProjectFolder)
                .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var full = Path.GetFullPath(Path.Combine(root, relativeFileName));
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private bool LocalFileExists(string fileName, string fileSignature)
        {
            return System.IO.File.Exists(fileName) && fileSignature == Helpers.FileHelpers.GetFileHash(fileName);
        }

        public IEnumerable<Guid> ItemsToUnremove { get; }
    }
}
