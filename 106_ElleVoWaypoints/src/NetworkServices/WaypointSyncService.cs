/*
 * Keeps the local waypoint collection and the shared network store in step by scheduling sync
 * jobs. Load hooks the local collection events, each waypoint's Changed event and a pub/sub
 * channel, and each of these asks LoadTimer for a run. The job's DoSync passes this instance to
 * SharedAssetSync, and the interface members below supply local items and queued removals and
 * receive server-side changes. Ids of locally removed waypoints are queued under a lock until
 * NotifyItemRemoved takes them out. Unload detaches what Load attached.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using ElleVo.Common.Extensions;
using ElleVo.Common.Time;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.Waypoints.Events;

namespace ElleVo.Waypoints.NetworkServices
{
    internal class WaypointSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd
    {
        private const string WaypointTypeNameSpace = "waypoint";

        private readonly IWaypointService waypointService;
        private readonly IWebServiceController webServiceController;

        private readonly object syncLock;
        /// <summary>
        /// Ids queued by local removals until NotifyItemRemoved takes them out; every access goes
        /// through syncLock because event handlers and sync callbacks both touch it.
        /// </summary>
        private readonly List<Guid> itemsToRemove;

        public WaypointSyncService(IWaypointService waypointService, IWebServiceController webServiceController)
            : base(webServiceController.JobRunner)
        {
            this.waypointService = waypointService;
            this.webServiceController = webServiceController;
            // A new id for each instance; OnRemoteChange compares the notification's sender
            // against it to skip notifications whose sender is this instance.
            LocalServiceId = Guid.NewGuid();

            this.syncLock = new object();
            itemsToRemove = new List<Guid>();
        }

        public override Guid Id => waypointService.Id;

        public override string Name => waypointService.Name;

        public override string Description => waypointService.Description;

        public Guid AssetTypeId => WaypointTypeId;

        public string AssetTypeNamespace => WaypointTypeNameSpace;

        public Guid LocalServiceId { get; }

        /// <summary>
        /// Wraps each current waypoint lazily during enumeration; nothing is cached, so each
        /// enumeration sees the collection as it is at that moment.
        /// </summary>
        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                foreach (var waypoint in waypointService.Waypoints)
                {
                    yield return new WaypointAsset(waypoint);
                }
            }
        }

        /// <summary>
        /// Returns a copy taken under the lock, so callers can iterate it while handlers keep
        /// adding ids.
        /// </summary>
        public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

        private void OnLocalWaypointCollectionChanged(object sender, WaypointCollectionChangedEventArgs e)
        {
            bool requestLoad = false;

            // An added waypoint requests a run only if it is already flagged IsUpdated; otherwise
            // only its later flagged changes can request one.
            if (e is WaypointAddedEventArgs)
            {
                requestLoad = e.Waypoint.IsUpdated;
                e.Waypoint.Changed += OnWaypointChanged;
            }
            else if (e is WaypointRemovedEventArgs)
            {
                // The id is queued before the run is requested, so the run can find it in
                // ItemsToRemove.
                lock (syncLock)
                {
                    itemsToRemove.Add(e.Waypoint.Id);
                }
                e.Waypoint.Changed -= OnWaypointChanged;
                requestLoad = true;
            }

            if (requestLoad)
            {
                LoadTimer(TimeSpan.FromMilliseconds(500));
            }
        }

        private void OnWaypointChanged(object sender, WaypointChangedEventArgs e)
        {
            // Only changes on a waypoint flagged IsUpdated request a run, and they request it with
            // no delay; WaypointViewModel.SaveChanges sets that flag when it saves a waypoint with
            // a non-empty id.
            if (e.Waypoint.IsUpdated)
            {
                LoadTimer(TimeSpan.Zero);
            }
        }

        public void OnRemoteChange(string channel, Guid sender)
        {
            // Notifications sent with this instance's LocalServiceId are ignored; any other sender
            // schedules a run with a delay produced by the Random extension on a 500 ms span.
            if (sender != LocalServiceId)
            {
                LoadTimer(TimeSpan.FromMilliseconds(500).Random());
            }
        }

        /// <summary>
        /// Attaches to existing waypoints first, then to the collection for later additions and
        /// removals, then subscribes to the namespaced pub/sub channel, and finally requests an
        /// initial run at once.
        /// </summary>
        public void Load()
        {
            foreach (var item in waypointService.Waypoints)
            {
                item.Changed += OnWaypointChanged;
            }
            waypointService.CollectionChanged += OnLocalWaypointCollectionChanged;
            webServiceController.PubSubClient.Subscribe<Guid>(webServiceController.GetNamespace(AssetTypeNamespace), OnRemoteChange);

            LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            // Detaches in the reverse order of Load; waypoints removed earlier were already
            // detached in the removal handler, so only the current ones need it here.
            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(AssetTypeNamespace));
            waypointService.CollectionChanged -= OnLocalWaypointCollectionChanged;
            foreach (var item in waypointService.Waypoints)
            {
                item.Changed -= OnWaypointChanged;
            }
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            // Sets the base class's status text and time before the shared sync runs.
            lastMessage = "Synchronize waypoints.";
            lastUpdateTime = TimeController.SystemNow;
            SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
        }

        protected override Job CreateJob()
        {
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }

        /// <summary>
        /// Suppresses saving in the waypoint service while the sync applies changes;
        /// NotifySynchronizationEnding lifts it again.
        /// </summary>
        public void NotifySynchronizationStarting()
        {
            waypointService.SupressSaveChanges(true);
        }

        public void NotifySynchronizationEnding()
        {
            // Lifting the suppression is posted to the WPF dispatcher without waiting, so the sync
            // thread goes on while the service resumes saving on the UI thread.
            Application.Current.Dispatcher.InvokeWithoutBlocking(() => waypointService.SupressSaveChanges(false));
        }

        /// <summary>
        /// Removes the id from the queue under the lock; an id that is not queued leaves the list
        /// unchanged.
        /// </summary>
        public void NotifyItemRemoved(Guid id)
        {
            lock (syncLock)
            {
                itemsToRemove.Remove(id);
            }
        }

        public void NotifyItemUpdating(Guid id)
        {
        }

        /// <summary>
        /// Stores the version reported by the server on the matching waypoint and raises its config
        /// change; an id with no local waypoint is ignored.
        /// </summary>
        public void NotifyItemUpdated(Guid id, string version)
        {
            var item = waypointService.Waypoints.FirstOrDefault(i => i.Id == id);
            if (item != null)
            {
                item.RowVersion = version;
                item.NotifyConfigChanged();
            }
        }

        public bool CanAddItem(Guid id)
        {
            return true;
        }

        /// <summary>
        /// Builds a local waypoint from the server XML only when no local waypoint has that id, so
        /// a repeated add is ignored. Failures are traced and not rethrown, so the exception never
        /// reaches the caller.
        /// </summary>
        public void AddItem(SharedAsset item)
        {
            try
            {
                var waypoint = waypointService.Waypoints.FirstOrDefault(i => i.Id == item.Id);
                if (waypoint == null)
                {
                    waypoint = new Waypoint(item.Element, waypointService.FileSyncService)
                    {
                        RowVersion = item.Version
                    };
                    waypointService.Add(waypoint, true);
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to add new waypoint from network: {0}", ex.Message));
            }
        }

        public bool CanRemoveItem(Guid id)
        {
            return true;
        }

        public void RemoveItem(Guid id)
        {
            var item = waypointService.Waypoints.FirstOrDefault(i => i.Id == id);
            if (item != null)
            {
                waypointService.Remove(item, true);
            }
        }

        /// <summary>
        /// Parses the server XML into a temporary Waypoint and copies its fields onto the existing
        /// instance, so the object holding the Changed subscription stays in the collection.
        /// Unknown ids are ignored, and errors are traced and not rethrown.
        /// </summary>
        public void UpdateItem(SharedAsset item)
        {
            try
            {
                var waypoint = waypointService.Waypoints.FirstOrDefault(i => i.Id == item.Id);
                if (waypoint != null)
                {
                    var update = new Waypoint(item.Element, waypointService.FileSyncService);
                    waypoint.RowVersion = item.Version;
                    waypoint.Name = update.Name;
                    waypoint.Description = update.Description;
                    waypoint.Active = update.Active;
                    waypoint.Category = update.Category;
                    waypoint.Geographic2D = update.Geographic2D;
                    waypoint.Elevation = update.Elevation;
                    waypoint.Rings = update.Rings;
                    waypoint.ObjectGraphics2D.UpdateConfig(update.ObjectGraphics2D.Config);
                    waypoint.Visual3DObject.UpdateConfig(update.Visual3DObject.Config);
                    waypoint.Graphics = update.Graphics;
                    waypoint.NotifyConfigChanged();
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("Failed to update waypoint from network: {0}", ex.Message));
            }
        }

        public bool UploadsLicensed => true;

        /// <summary>
        /// Fixed type id that AssetTypeId reports.
        /// </summary>
        private static readonly Guid WaypointTypeId = new Guid("7B20308C-5A83-4E17-9382-3C90021513A6");
    }
}
