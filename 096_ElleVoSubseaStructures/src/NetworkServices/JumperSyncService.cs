/*
 * Synchronizes subsea jumpers with a shared web service, following the same pattern as the other
 * asset sync services. Local jumper events and remote pub/sub notifications call LoadTimer, and
 * the resulting job passes this object to SharedAssetSync.DoSync. Locally removed jumper ids wait
 * in itemsToRemove, and added jumpers flagged IsUpdated wait in itemsToUnremove. Both queues are
 * exposed as snapshots and trimmed by the Notify methods; itemsToUnremove is also cleared at the
 * end of each run. Network changes set savePending, so SaveJumpers runs once per synchronization.
 * Changed handlers are attached and detached whenever a jumper enters or leaves the collection.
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
    internal class JumperSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd, ISupportUnremove
    {
        private const string ServiceName = "Subsea jumper synchronization";
        private const string JumperNamespace = "jumper";

        private static readonly Guid ServiceId = new Guid("{676A5C15-A23F-4076-9C90-1A167A847E59}");
        /// <summary>
        /// ServiceId identifies this data link. JumperTypeId is reported as AssetTypeId.
        /// </summary>
        private static readonly Guid JumperTypeId = new Guid("{A1A7AA57-C8B9-456A-8C4C-CC9D94E410C9}");

        private readonly IJumpersService jumperService;
        private readonly IWebServiceController webServiceController;

        private IAppConfiguration appConfig;

        private readonly object syncLock;
        /// <summary>
        /// Ids of jumpers removed locally that are waiting to be reported. They are added by
        /// OnJumperRemoved and dropped by NotifyItemRemoved, always under syncLock.
        /// </summary>
        private readonly List<Guid> itemsToRemove;

        /// <summary>
        /// Ids of jumpers added locally while flagged IsUpdated. ItemsToUnremove exposes them,
        /// NotifyItemUnremoved drops them one at a time, and NotifySynchronizationEnding empties
        /// the set.
        /// </summary>
        private HashSet<Guid> itemsToUnremove = new HashSet<Guid>();

        /// <summary>
        /// Set when a network add, update or remove, or NotifyItemUpdated, changes a jumper. It
        /// makes NotifySynchronizationEnding save exactly once.
        /// </summary>
        private bool savePending;

        public JumperSyncService(IJumpersService jumperService, IWebServiceController webServiceController, IAppConfiguration appConfig)
            : base(webServiceController.JobRunner)
        {
            this.appConfig = appConfig;
            this.jumperService = jumperService;
            this.webServiceController = webServiceController;

            this.LocalServiceId = Guid.NewGuid();
            this.syncLock = new object();
            this.itemsToRemove = new List<Guid>();
            this.savePending = false;
        }

        public override Guid Id => ServiceId;
        public override string Name => ServiceName;
        public override string Description => ServiceName;

        public Guid AssetTypeId => JumperTypeId;
        public String AssetTypeNamespace => JumperNamespace;
        public Guid LocalServiceId { get; }

        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                // Each jumper is wrapped lazily in a JumperAsset, so the sequence reflects the
                // collection at enumeration time.
                foreach (var jumper in this.jumperService.Jumpers)
                {
                    yield return new JumperAsset(jumper);
                }
            }
        }

        public IEnumerable<Guid> ItemsToRemove
        {
            get
            {
                // Returns a copy made under the lock, so callers enumerate it without holding
                // syncLock.
                lock (this.syncLock) { return this.itemsToRemove.ToList(); }
            }
        }

        private void OnJumpersChanged(object sender, EventArgs e)
        {
            this.LoadTimer(TimeSpan.FromMilliseconds(1000));
        }

        private void OnJumperChanged(object sender, EventArgs e)
        {
            var jumper = sender as Jumper;
            // Only jumpers flagged IsUpdated schedule a sync, and unlike cats they use a 1000 ms
            // delay.
            if (jumper != null && jumper.IsUpdated)
            {
                this.LoadTimer(TimeSpan.FromMilliseconds(1000));
            }
        }

        private void OnJumperRemoved(object sender, JumperEventArgs e)
        {
            lock (this.syncLock)
            {
                // The handler is detached before the id is queued, so later Changed events from
                // the removed jumper no longer schedule syncs.
                e.Jumper.Changed -= this.OnJumperChanged;
                this.itemsToRemove.Add(e.Jumper.Id);
            }
            // The removal schedules a sync 1000 ms later, so the queued id can be reported.
            this.LoadTimer(TimeSpan.FromMilliseconds(1000));
        }

        private void OnJumperAdded(object sender, JumperEventArgs e)
        {
            bool start = false;
            e.Jumper.Changed += this.OnJumperChanged;
            if (e.Jumper.IsUpdated)
            {
                start = true;
                // Recording the id lets a jumper that is re-added locally be reported as
                // unremoved.
                this.itemsToUnremove.Add(e.Jumper.Id);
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
                // Notifications carrying this instance's own LocalServiceId are ignored; any other
                // sender schedules a sync.
                LoadTimer(ElleVo.Common.Time.Extensions.Random(TimeSpan.FromMilliseconds(500)));
            }
        }

        public void Load()
        {
            // Local handlers are attached only when the feature is present and licensed. The
            // pub/sub subscription and the first LoadTimer(Zero) happen in every case.
            if (this.appConfig.AppFeatures.HasSubseaStructures)
            {
                if (this.appConfig.LicenseInfo.IsLicensed)
                {
                    foreach (var jumper in this.jumperService.Jumpers)
                    {
                        jumper.Changed += this.OnJumperChanged;
                    }
                    this.jumperService.JumperAdded += this.OnJumperAdded;
                    this.jumperService.JumperRemoved += this.OnJumperRemoved;
                }
            }
            this.webServiceController.PubSubClient.Subscribe<Guid>(this.webServiceController.GetNamespace(AssetTypeNamespace), this.OnRemoteChange);
            this.LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            this.jumperService.JumperAdded -= OnJumperAdded;
            this.jumperService.JumperRemoved -= this.OnJumperRemoved;
            foreach (var jumper in this.jumperService.Jumpers)
            {
                jumper.Changed -= this.OnJumperChanged;
            }
            this.webServiceController.PubSubClient.Unsubscribe(this.webServiceController.GetNamespace(AssetTypeNamespace));
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            this.lastMessage = "Synchronize jumpers.";
            this.lastUpdateTime = TimeController.SystemNow;
            // The sync run receives this service and the cancellation token.
            SharedAssetSync.DoSync(this, this.webServiceController, cancellationToken);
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
            if (this.savePending)
            {
                // This is the single save for everything the run changed. Clearing itemsToUnremove
                // afterwards starts the next run with an empty set.
                this.jumperService.SaveJumpers();
                this.savePending = false;
            }

            this.itemsToUnremove.Clear();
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
            // Stores the version from the network, raises NotifyConfigChanged and marks a save. An
            // unknown id is ignored.
            var jumper = this.jumperService.Jumpers.FirstOrDefault(j => j.Id == id);
            if (jumper != null)
            {
                jumper.RowVersion = version;
                jumper.NotifyConfigChanged(null);
                this.savePending = true;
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
                // Only an id that is not yet present creates a jumper; an existing jumper with the
                // same id is left as it is.
                var assetNetwork = this.jumperService.Jumpers.FirstOrDefault(j => j.Id == item.Id);
                if (assetNetwork == null)
                {
                    var config = JumperConfig.Create(item.Element);
                    var jumper = new Jumper(config)
                    {
                        RowVersion = item.Version
                    };
                    // The jumper is hooked before AddJumper, so its later local edits schedule
                    // syncs like those of any other jumper.
                    jumper.Changed += this.OnJumperChanged;
                    this.jumperService.AddJumper(jumper);
                    this.savePending = true;
                }
            }
            catch (Exception e)
            {
                // A parse or add failure is traced and not rethrown.
                Trace.WriteLine(string.Format("Failed to add new Jumper from network: {0}", e.Message));
            }
        }

        public bool CanRemoveItem(Guid id)
        {
            return true;
        }

        public void RemoveItem(Guid id)
        {
            var jumper = this.jumperService.Jumpers.FirstOrDefault(j => j.Id == id);
            if (jumper != null)
            {
                // The handler is detached before the jumper leaves the collection. An id that is
                // not found changes nothing and does not mark a save.
                jumper.Changed -= this.OnJumperChanged;
                this.jumperService.RemoveJumper(jumper);
                this.savePending = true;
            }
        }

        public void UpdateItem(SharedAsset item)
        {
            try
            {
                var jumper = this.jumperService.Jumpers.FirstOrDefault(j => j.Id == item.Id);
                if (jumper != null)
                {
                    var config = JumperConfig.Create(item.Element);
                    // The parsed config is applied to the existing jumper instead of replacing it,
                    // and the network version is stored afterwards.
                    jumper.UpdateConfig(config, true);
                    jumper.RowVersion = item.Version;
                    this.savePending = true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to update Jumper from network: {0}", e.Message));
            }
        }

        public void NotifyItemUnremoved(Guid id)
        {
            itemsToUnremove.Remove(id);
        }

        public IEnumerable<Guid> ItemsToUnremove
        {
            // Returns a snapshot taken under syncLock.
            get { lock (syncLock) { return itemsToUnremove.ToList(); } }
        }

        public bool UploadsLicensed
        {
            // Uploads need both a valid license and the subsea structures feature.
            get { return appConfig.LicenseInfo.IsLicensed && appConfig.AppFeatures.HasSubseaStructures; }
        }
    }
}
