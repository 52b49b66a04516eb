/*
 * Keeps the local cat collection in step with a shared web service by presenting cats as shared
 * assets and applying adds, updates and removals that arrive from the network. Local collection
 * events, per-cat Changed events and remote pub/sub notifications all call LoadTimer; remote
 * notifications are skipped when they carry this instance's own LocalServiceId. The base data link
 * runs the job built by CreateJob, and that job hands this object to SharedAssetSync.DoSync.
 * Locally deleted cats are queued in itemsToRemove under syncLock. Network changes set
 * savePending, so the cats are saved once when synchronization ends.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

using ElleVo.Common.Time;
using ElleVo.Configuration.License;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.SubseaStructures.Events;
using ElleVo.SubseaStructures.Models;

namespace ElleVo.SubseaStructures.NetworkServices
{
    internal class CatSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd
    {
        private const string ServiceName = "Subsea cat synchronization";
        private const string CatNamespace = "catTool";

        /// <summary>
        /// Fixed ids: ServiceId identifies this data link, and CatTypeId is reported as AssetTypeId
        /// for the cat asset type.
        /// </summary>
        private static readonly Guid ServiceId = new Guid("{0194CC48-7F10-43B0-917E-EB629EB2AAD0}");
        private static readonly Guid CatTypeId = new Guid("{4C2AEE3A-3DA7-45B3-8D17-D3C268AEC595}");

        private readonly ICatsService catService;
        private readonly IWebServiceController webServiceController;

        private readonly object syncLock;
        /// <summary>
        /// Ids of cats deleted locally that are waiting to be reported. OnCatRemoved adds ids,
        /// NotifyItemRemoved drops them one at a time, and every access goes through syncLock.
        /// </summary>
        private readonly List<Guid> itemsToRemove;

        /// <summary>
        /// Set by AddItem, RemoveItem and UpdateItem when they change the collection.
        /// NotifySynchronizationEnding saves and then clears it, so a run that touches many cats
        /// calls SaveCats only once.
        /// </summary>
        private bool savePending;

        private IAppConfiguration appConfig;

        public CatSyncService(ICatsService catService, IWebServiceController webServiceController, IAppConfiguration appConfig)
            : base(webServiceController.JobRunner)
        {
            this.catService = catService;
            this.webServiceController = webServiceController;
            this.appConfig = appConfig;

            // A new id for each instance. OnRemoteChange compares the sender id of each
            // notification with this value and ignores notifications that carry it.
            this.LocalServiceId = Guid.NewGuid();
            this.syncLock = new object();
            this.itemsToRemove = new List<Guid>();
        }

        public override Guid Id => ServiceId;
        public override string Name => ServiceName;
        public override string Description => ServiceName;

        public Guid AssetTypeId => CatTypeId;
        public String AssetTypeNamespace => CatNamespace;
        public Guid LocalServiceId { get; }

        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                // Cats are wrapped in CatAsset lazily as the sequence is enumerated, so each
                // enumeration reflects whatever catService.Cats holds at that moment.
                foreach (var cat in this.catService.Cats)
                {
                    yield return new CatAsset(cat);
                }
            }
        }

        public IEnumerable<Guid> ItemsToRemove
        {
            get
            {
                // Returns a copy taken under the lock, so the caller can enumerate it while
                // OnCatRemoved keeps adding ids.
                lock (this.syncLock) { return this.itemsToRemove.ToList(); }
            }
        }

        private void OnCatsChanged(object sender, EventArgs e)
        {
            // A change to the collection as a whole schedules a sync with a 500 ms delay.
            this.LoadTimer(TimeSpan.FromMilliseconds(500));
        }

        private void OnCatChanged(object sender, EventArgs e)
        {
            var cat = sender as Cat;
            // Only a cat flagged IsUpdated triggers a sync, and it does so with no delay; other
            // Changed events are ignored.
            if (cat != null && cat.IsUpdated)
            {
                this.LoadTimer(TimeSpan.Zero);
            }
        }

        private void OnCatRemoved(object sender, CatEventArgs e)
        {
            lock (this.syncLock)
            {
                // The id is only queued here and stays in the list until NotifyItemRemoved is
                // called with that same id.
                this.itemsToRemove.Add(e.Cat.Id);
            }
        }

        private void OnCatAdded(object sender, CatEventArgs e)
        {
            // The new cat is hooked in every case, so later edits to it are noticed even if it
            // does not start a sync now.
            e.Cat.Changed += this.OnCatChanged;
            bool start = false;
            if (e.Cat.IsUpdated)
            {
                start = true;
            }
            if (start)
            {
                // The delay comes from Extensions.Random applied to 500 ms.
                this.LoadTimer(ElleVo.Common.Time.Extensions.Random(TimeSpan.FromMilliseconds(500)));
            }
        }

        public void OnRemoteChange(string channel, Guid sender)
        {
            if (sender != this.LocalServiceId)
            {
                LoadTimer(ElleVo.Common.Time.Extensions.Random(TimeSpan.FromMilliseconds(500)));
            }
        }

        public void Load()
        {
            // Local event handlers are attached only when the subsea structures feature is present
            // and licensed. The pub/sub subscription and the first LoadTimer(Zero) happen in every
            // case, so remote cats can still arrive.
            if (this.appConfig.AppFeatures.HasSubseaStructures)
            {
                if (this.appConfig.LicenseInfo.IsLicensed)
                {
                    foreach (var cat in this.catService.Cats)
                    {
                        cat.Changed += this.OnCatChanged;
                    }
                    this.catService.CatsChanged += this.OnCatsChanged;
                    this.catService.CatAdded += OnCatAdded;
                    this.catService.CatRemoved += this.OnCatRemoved;
                }
            }
            this.webServiceController.PubSubClient.Subscribe<Guid>(this.webServiceController.GetNamespace(AssetTypeNamespace), this.OnRemoteChange);
            this.LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            // Detaches the same handlers that Load may have attached, then drops the pub/sub
            // subscription for the cat namespace.
            this.catService.CatsChanged -= this.OnCatsChanged;
            this.catService.CatAdded -= OnCatAdded;
            this.catService.CatRemoved -= this.OnCatRemoved;
            foreach (var cat in this.catService.Cats)
            {
                cat.Changed -= this.OnCatChanged;
            }
            this.webServiceController.PubSubClient.Unsubscribe(this.webServiceController.GetNamespace(AssetTypeNamespace));
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            // Stores status text and a timestamp in base-class fields before the actual
            // synchronization is delegated, together with the cancellation token.
            this.lastMessage = "Synchronize cats.";
            this.lastUpdateTime = TimeController.SystemNow;
            SharedAssetSync.DoSync(this, this.webServiceController, cancellationToken);
        }

        protected override Job CreateJob()
        {
            // Each job runs DoSync and reports completion or an exception to the base-class
            // handlers.
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }

        public void NotifySynchronizationStarting()
        {
        }

        public void NotifySynchronizationEnding()
        {
            if (this.savePending)
            {
                // This is the single save point for changes made during the run. The flag is
                // cleared only after SaveCats returns.
                this.catService.SaveCats();
                this.savePending = false;
            }
        }

        public void NotifyItemRemoved(Guid id)
        {
            lock (this.syncLock)
            {
                this.itemsToRemove.Remove(id);
            }
        }

        public void NotifyItemUpdating(Guid id)
        {
        }

        public void NotifyItemUpdated(Guid id, string version)
        {
            // Copies the version from the network onto the matching cat and raises its change
            // notification. An unknown id is ignored.
            var cat = this.catService.Cats.FirstOrDefault(i => i.Id == id);
            if (cat != null)
            {
                cat.RowVersion = version;
                cat.NotifyChanged();
            }
        }

        public bool CanAddItem(Guid id)
        {
            return true;
        }

        public void AddItem(SharedAsset item)
        {
            try
            {
                // If a cat with the same id already exists it is left untouched, so duplicates are
                // ignored; only a new id creates a cat from the XML element.
                var cat = this.catService.Cats.FirstOrDefault(i => i.Id == item.Id);
                if (cat == null)
                {
                    cat = CatFactory.Create(item.Element);
                    cat.RowVersion = item.Version;
                    this.catService.AddCat(cat);
                    this.savePending = true;
                }
            }
            catch (Exception e)
            {
                // A parse or add failure is written to the trace and does not reach the caller. If
                // it happens before savePending is set, the flag keeps its earlier value.
                Trace.WriteLine(string.Format("Failed to add new cat from network: {0}", e.Message));
            }
        }

        public bool CanRemoveItem(Guid id)
        {
            return true;
        }

        public void RemoveItem(Guid id)
        {
            // An id that is not found is a no-op and does not mark a save.
            var cat = this.catService.Cats.FirstOrDefault(i => i.Id == id);
            if (cat != null)
            {
                this.catService.RemoveCat(cat);
                this.savePending = true;
            }
        }

        public void UpdateItem(SharedAsset item)
        {
            try
            {
                var cat = this.catService.Cats.FirstOrDefault(i => i.Id == item.Id);
                if (cat != null)
                {
                    // The incoming element is parsed into a fresh object and applied to the
                    // existing instance, so references to the local cat stay valid. The version is
                    // set after Update, and only then is the change notification raised.
                    var config = CatFactory.Create(item.Element);
                    cat.Update(config);
                    cat.RowVersion = item.Version;
                    cat.NotifyChanged();
                    this.savePending = true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to update cat from network: {0}", e.Message));
            }
        }

        public bool UploadsLicensed
        {
            // Uploads need both a valid license and the subsea structures feature.
            get { return appConfig.LicenseInfo.IsLicensed && appConfig.AppFeatures.HasSubseaStructures; }        
        }
    }
}
