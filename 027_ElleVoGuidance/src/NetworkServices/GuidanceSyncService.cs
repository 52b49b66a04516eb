/*
 * Keeps the user's guidance calculations in step with a shared asset store on the network. Load
 * subscribes to local add, remove and config-change events and to a pub/sub namespace. Local
 * changes record pending removal or unremoval ids under a lock and schedule a sync through
 * LoadTimer after a short delay. Remote changes from other senders schedule a sync after a
 * randomized delay. Each sync job passes this object to SharedAssetSync.DoSync as its
 * IAssetSyncService. The members in that region create, update or remove local items from server
 * assets and drop ids from the pending sets once notified. Unload undoes the subscriptions made in
 * Load.
 */
using ElleVo.Common.Events;
using ElleVo.Common.Helpers;
using ElleVo.Common.Time;
using ElleVo.Guidance.Calculations;
using ElleVo.Guidance.Models;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.NetworkServices.DataService;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ElleVo.Guidance.NetworkServices
{
    class GuidanceSyncService : ReliableDataLink, IAssetSyncService, ISupportUnremove
    {
        const string ServiceName = "Guidance synchronization.";
        const string ServiceDescription = "Guidance synchronization network service client";
        static readonly Guid ServiceId = new Guid("{2DC566D0-68D4-442D-8D5F-5EEFB4FD2AD7}");

        static readonly Guid GuidanceTypeId = new Guid("{18D5BD9C-7509-412A-9E74-38198675005D}");
        const string GuidanceTypeNameSpace = "guidance";

        readonly UserGuidanceService userGuidanceService;
        readonly IWebServiceController webServiceController;
        /// <summary>
        /// Guards both pending-id sets. The public getters return copies taken under this lock, so
        /// the handlers can keep adding ids while the caller enumerates a copy.
        /// </summary>
        readonly object syncLock;

        /// <summary>
        /// Ids to be removed on the server. An id is added when an item is deleted locally or an
        /// updated item stops being network shared, and NotifyItemRemoved clears it.
        /// </summary>
        readonly HashSet<Guid> itemsToRemove;
        /// <summary>
        /// Ids of updated items that are network shared and should be restored on the server.
        /// NotifyItemUnremoved clears them one by one.
        /// </summary>
        readonly HashSet<Guid> itemsToUnremove;

        public GuidanceSyncService(UserGuidanceService userGuidanceService, IWebServiceController webServiceController)
            : base(webServiceController.JobRunner)
        {
            this.userGuidanceService = userGuidanceService;
            this.webServiceController = webServiceController;

            // A fresh id for each instance. OnRemoteChange compares the pub/sub sender with it to
            // ignore notifications that carry this instance's own id.
            this.LocalServiceId = Guid.NewGuid();

            this.syncLock = new object();
            this.itemsToRemove = new HashSet<Guid>();
            this.itemsToUnremove = new HashSet<Guid>();
        }

        public override Guid Id => ServiceId;
        public override string Name => ServiceName;
        public override string Description => ServiceDescription;

        public Guid AssetTypeId => GuidanceTypeId;
        public string AssetTypeNamespace => GuidanceTypeNameSpace;

        public Guid LocalServiceId { get; }

        /// <summary>
        /// Wraps each network-shared calculation in a GuidanceAsset as the sequence is enumerated.
        /// Items that are not marked shared are left out.
        /// </summary>
        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                var assets = this.userGuidanceService.Items.Where(i => i.IsNetworkShared);

                foreach (var o in assets)
                {
                    yield return new GuidanceAsset(o);
                }
            }
        }

        /// <summary>
        /// Returns a snapshot list rather than the live set, so enumerating it cannot clash with
        /// handlers that add ids later.
        /// </summary>
        public IEnumerable<Guid> ItemsToRemove { get { lock (this.syncLock) { return this.itemsToRemove.ToList(); } } }
        public IEnumerable<Guid> ItemsToUnremove { get { lock (this.syncLock) { return this.itemsToUnremove.ToList(); } } }

        private void OnGuidanceCalculationAdded(object sender, EventArgs<GuidanceCalculation> e)
        {
            // Hooks config changes of the new item, as Load does for existing items, so that later
            // changes to its sharing are tracked.
            e.Value.ConfigChanged += this.OnGuidanceCalculationChanged;

            // Only a new item that is already updated and network shared triggers a sync with no
            // delay.
            if (e.Value.IsUpdated && e.Value.IsNetworkShared)
            {
                this.LoadTimer(TimeSpan.Zero);
            }
        }

        private void OnGuidanceCalculationRemoved(object sender, EventArgs<GuidanceCalculation> e)
        {
            // Unhooking here stops the removed calculation from feeding further changes into the
            // pending sets.
            e.Value.ConfigChanged -= this.OnGuidanceCalculationChanged;

            lock (this.syncLock)
            {
                this.itemsToRemove.Add(e.Value.Id);
            }

            // Schedules a sync one second later. The id stays pending until NotifyItemRemoved
            // reports it.
            this.LoadTimer(TimeSpan.FromMilliseconds(1000));
        }

        private void OnGuidanceCalculationChanged(object sender, EventArgs e)
        {
            // Changes are ignored while IsUpdated is false. A shared item is queued for unremoval
            // and an unshared one for removal, and then a sync is scheduled after 500 ms. For
            // example, turning off sharing on an updated item adds its Id to itemsToRemove.
            if (sender is GuidanceCalculation i)
            {
                if (i.IsUpdated)
                {
                    if (!i.IsNetworkShared)
                    {
                        lock (this.syncLock)
                        {
                            this.itemsToRemove.Add(i.Id);
                        }
                    }
                    else
                    {
                        lock (this.syncLock)
                        {
                            this.itemsToUnremove.Add(i.Id);
                        }
                    }

                    this.LoadTimer(TimeSpan.FromMilliseconds(500));
                }
            }
        }

        /// <summary>
        /// Handle incoming remote changes
        /// </summary>
        public void OnRemoteChange(string channel, Guid sender)
        {
            // Messages carrying this instance's own LocalServiceId are skipped. Any other sender
            // schedules a sync with a randomized delay derived from 500 ms.
            if (sender != this.LocalServiceId)
            {
                this.LoadTimer(ElleVo.Common.Time.Extensions.Random(TimeSpan.FromMilliseconds(500)));
            }
        }

        public void Load()
        {
            // Existing items are hooked directly here, while ItemAdded hooks each item added
            // afterwards.
            foreach (var guidance in userGuidanceService.Items)
            {
                guidance.ConfigChanged += OnGuidanceCalculationChanged;
            }

            userGuidanceService.ItemAdded += this.OnGuidanceCalculationAdded;
            userGuidanceService.ItemRemoved += this.OnGuidanceCalculationRemoved;

            // Listens on the controller's namespace for the "guidance" asset type. The Guid
            // payload is the sender that OnRemoteChange checks.
            webServiceController.PubSubClient.Subscribe<Guid>(
                webServiceController.GetNamespace(this.AssetTypeNamespace),
                this.OnRemoteChange);

            // Schedules a first sync half a second after loading.
            this.LoadTimer(TimeSpan.FromMilliseconds(500));
        }

        public void Unload()
        {
            // Removes the same handlers that Load added. The pending sets are left as they are.
            this.userGuidanceService.ItemAdded -= OnGuidanceCalculationAdded;
            this.userGuidanceService.ItemRemoved -= OnGuidanceCalculationRemoved;

            foreach (var guidance in this.userGuidanceService.Items)
            {
                guidance.ConfigChanged -= OnGuidanceCalculationChanged;
            }

            this.webServiceController.PubSubClient.Unsubscribe(
                this.webServiceController.GetNamespace(this.AssetTypeNamespace));
        }

        void DoSync(CancellationToken cancellationToken)
        {
            // The status text and timestamp are set before the sync runs, so they mark the start
            // of the attempt.
            this.lastMessage = "Synchronize guidance.";
            this.lastUpdateTime = TimeController.SystemNow;

            SharedAssetSync.DoSync(this, this.webServiceController, cancellationToken);
        }

        protected override Job CreateJob()
        {
            // Each job runs DoSync and reports through the base class's completion and exception
            // handlers.
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }

        #region IAssetSyncService

        public void NotifyItemRemoved(Guid id)
        {
            // Removing the guidance item succeeded (at least partially),
            // so it is no longer pending removal.
            lock (this.syncLock)
            {
                this.itemsToRemove.Remove(id);
            }
        }

        public void NotifyItemUnremoved(Guid id)
        {
            // Unremoving the guidance item succeeded (at least partially),
            // so it is no longer pending unremoval.
            lock (this.syncLock)
            {
                this.itemsToUnremove.Remove(id);
            }
        }

        public void NotifyItemUpdating(Guid id)
        {
        }

        /// <summary>
        /// Ids with no local item are ignored. A matching item takes the server's version and then
        /// raises a config-change notification.
        /// </summary>
        public void NotifyItemUpdated(Guid id, string version)
        {
            var o = this.userGuidanceService.Items.FirstOrDefault(i => i.Id == id);
            if (o != null)
            {
                o.RowVersion = version;
                o.NotifyConfigChanged();
            }
        }

        public bool CanAddItem(Guid id)
        {
            return true;
        }

        /// <summary>
        /// Only ids that are not yet present are created, so a repeated server item is skipped.
        /// Parse or add failures are traced and swallowed, so the exception does not reach the
        /// caller.
        /// </summary>
        public void AddItem(ElleVo.NetworkService.Models.SharedAsset item)
        {
            try
            {
                // Create new guidance from server
                if (this.userGuidanceService.Items.FirstOrDefault(i => i.Id == item.Id) == null)
                {
                    var guidance = GuidanceCalculationFactory.Create(item.Element);
                    guidance.RowVersion = item.Version;
                    this.userGuidanceService.AddItem(guidance);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to add new guidance from network: {ex.Message}");
            }
        }

        /// <summary>
        /// An id with no local item may be removed, but a local system guidance may not.
        /// </summary>
        public bool CanRemoveItem(Guid id)
        {
            var o = this.userGuidanceService.Items.FirstOrDefault(s => s.Id == id);
            return (o == null) || !o.IsSystemGuidance;
        }

        /// <summary>
        /// Ids with no matching local item are ignored.
        /// </summary>
        public void RemoveItem(Guid id)
        {
            var o = this.userGuidanceService.Items.FirstOrDefault(i => i.Id == id);
            if (o != null)
            {
                this.userGuidanceService.RemoveItem(o);
            }
        }

        /// <summary>
        /// Applies the server XML to the matching local item and records its version. Unknown ids
        /// are ignored, and failures are traced rather than thrown.
        /// </summary>
        public void UpdateItem(ElleVo.NetworkService.Models.SharedAsset item)
        {
            try
            {
                var o = this.userGuidanceService.Items.FirstOrDefault(i => i.Id == item.Id);
                if (o != null)
                {
                    o.ApplyConfiguration(item.Element);
                    o.RowVersion = item.Version;
                    o.NotifyConfigChanged();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Failed to update guidance from network: {ex.Message}");
            }
        }

        public bool UploadsLicensed => true;

        #endregion IAssetSyncService
    }
}
