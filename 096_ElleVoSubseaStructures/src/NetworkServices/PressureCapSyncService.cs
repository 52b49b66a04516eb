/*
 * Keeps the local pressure-cap collection in step with the network service. Local edits, additions
 * and remote pub/sub notifications all end in a call to the inherited LoadTimer, and the job built
 * by CreateJob runs DoSync, which hands this object to SharedAssetSync. The IAssetSyncService and
 * ISharedAssetSync members supply local items and pending removals and apply incoming remote
 * items. Those apply methods only set savePending, and NotifySynchronizationEnding saves the
 * collection once per pass. Load attaches the local and remote listeners, and Unload detaches
 * them.
 */
namespace ElleVo.SubseaStructures.NetworkServices
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;
    using System.Xml.Linq;
    using System.Diagnostics;
    using Common.Time;
    using Events;
    using Models;
    using NetworkService.DataLinks.Models;
    using NetworkService.Models;
    using Configuration.License;

    internal class PressureCapSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd
    {
        private static readonly Guid ServiceId = new Guid("{0BC1D1BC-5235-4BB9-9597-00A7B76F21DA}");
        private static readonly Guid PressureCapTypeId= new Guid( "{488223CB-FB86-4A7E-8346-C944C010EF92}");

        private const string ServiceName = "Subsea pressureCap synchronization";
        private const string PreasureCapNamespace = "pressurecap";

        private readonly IPressureCapsService pressureCapService;
        private readonly IWebServiceController webServiceController;
        /// <summary>
        /// Guards only itemsToRemove, which event handlers append to while the sync side reads and
        /// trims it.
        /// </summary>
        private readonly object syncLock;
        private readonly List<Guid> itemsToRemove;
        private IAppConfiguration appConfig;
        private bool savePending;

        public PressureCapSyncService(IPressureCapsService pressureCapService, IWebServiceController webServiceController, IAppConfiguration appConfig)
            : base(webServiceController.JobRunner)
        {
            this.pressureCapService = pressureCapService;
            this.webServiceController = webServiceController;

            this.appConfig = appConfig;
            // A fresh id per instance lets OnRemoteChange tell notifications carrying this
            // instance's id apart from those of other clients.
            this.LocalServiceId = Guid.NewGuid();
            this.syncLock = new object();
            this.itemsToRemove = new List<Guid>();
            this.savePending = false;
        }

        #region IDataLink

        public override Guid Id => PressureCapSyncService.ServiceId;

        public override string Name => PressureCapSyncService.ServiceName;

        public override string Description => PressureCapSyncService.ServiceName;

        #endregion

        #region IAssetSyncService

        public Guid AssetTypeId => PressureCapSyncService.PressureCapTypeId;

        public string AssetTypeNamespace => PressureCapSyncService.PreasureCapNamespace;

        public Guid LocalServiceId { get; }

        public IEnumerable<ISharedAsset> LocalItems
        {
            get
            {
                // ToArray takes a snapshot when enumeration starts, so caps added or removed while
                // the caller iterates do not disturb the loop, and each enumeration yields new
                // wrappers.
                foreach (PressureCap pressureCap in pressureCapService.PressureCaps.ToArray())
                {
                    yield return new PressureCapAsset(pressureCap);
                }
            }
        }

        /// <summary>
        /// Returns a copy made under the lock, so callers can iterate it while OnPressureCapRemoved
        /// keeps adding ids.
        /// </summary>
        public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

        #endregion

        #region Pressure caps event handling

        private void OnPressureCapsChanged(object sender, EventArgs e)
        {
            // A change to the collection as a whole uses a fixed 500 ms delay.
            LoadTimer(TimeSpan.FromMilliseconds(500));
        }

        private void OnPressureCapChanged(object sender, EventArgs e)
        {
            // Only a cap flagged IsUpdated triggers a sync, and with no delay; other change
            // notifications are ignored.
            if (sender is PressureCap pressureCap && pressureCap.IsUpdated)
            {
                LoadTimer(TimeSpan.Zero);
            }
        }

        private void OnPressureCapRemoved(object sender, PressureCapEventArgs e)
        {
            lock (this.syncLock)
            {
                // Removals are queued by id rather than synced at once; the id stays queued until
                // NotifyItemRemoved drops it.
                itemsToRemove.Add(e.PressureCap.Id);
            }
        }

        private void OnPressureCapAdded(object sender, PressureCapEventArgs e)
        {
            // Hooking Changed here covers caps added after Load, which only hooked the caps
            // present at that time.
            e.PressureCap.Changed += this.OnPressureCapChanged;
            bool load = false;

            if (e.PressureCap.IsUpdated)
                load = true;

            if (load)
                LoadTimer(TimeSpan.FromMilliseconds(500).Random());
        }

        #endregion

        #region IPushService

        public void OnRemoteChange(string channel, Guid sender)
        {
            // A notification carrying this instance's LocalServiceId is ignored, so it does not
            // trigger another sync.
            if (sender != this.LocalServiceId)
            {
                LoadTimer(TimeSpan.FromMilliseconds(500).Random());
            }
        }

        #endregion

        public void Load()
        {
            // Without the feature and a license, no local events are hooked, but the remote
            // subscription and the first sync below still happen.
            if (appConfig.AppFeatures.HasSubseaStructures && appConfig.LicenseInfo.IsLicensed)
            {
                foreach (PressureCap pressureCap in pressureCapService.PressureCaps)
                {
                    pressureCap.Changed += this.OnPressureCapChanged;
                }

                pressureCapService.PressureCapsChanged += this.OnPressureCapsChanged;
                pressureCapService.PressureCapAdded += this.OnPressureCapAdded;
                pressureCapService.PressureCapRemoved += this.OnPressureCapRemoved;
            }

            webServiceController.PubSubClient.Subscribe<Guid>(webServiceController.GetNamespace(new[] { this.AssetTypeNamespace }), OnRemoteChange);
            // Zero delay requests an initial sync right after loading.
            LoadTimer(TimeSpan.Zero);
        }

        public void Unload()
        {
            // Removing handlers that Load never attached has no effect on standard events.
            pressureCapService.PressureCapsChanged -= this.OnPressureCapsChanged;
            pressureCapService.PressureCapAdded -= this.OnPressureCapAdded;
            pressureCapService.PressureCapRemoved -= this.OnPressureCapRemoved;

            foreach (PressureCap pressureCap in pressureCapService.PressureCaps)
            {
                pressureCap.Changed -= this.OnPressureCapChanged;
            }

            webServiceController.PubSubClient.Unsubscribe(webServiceController.GetNamespace(new[] { this.AssetTypeNamespace }));
        }

        private void DoSync(CancellationToken cancellationToken)
        {
            // lastMessage and lastUpdateTime are set before each sync attempt starts.
            this.lastMessage = "Synchronize pressureCaps.";
            this.lastUpdateTime = TimeController.SystemNow;

            SharedAssetSync.DoSync(this, this.webServiceController, cancellationToken);
        }

        protected override Job CreateJob()
        {
            // Pairs DoSync with the completion and exception handlers.
            return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
        }

        #region INotifyOnStartAndEnd

        public void NotifySynchronizationStarting()
        {
        }

        public void NotifySynchronizationEnding()
        {
            // Applied adds, updates and removals only set savePending, so the collection is saved
            // once here instead of once per item.
            if (savePending)
            {
                pressureCapService.SavePressureCaps();
                savePending = false;
            }
        }

        #endregion

        #region ISharedAssetSync

        public void NotifyItemRemoved(Guid id)
        {
            lock (this.syncLock)
            {
                // Removing an id that is not queued does nothing.
                this.itemsToRemove.Remove(id);
            }
        }

        public void NotifyItemUpdating(Guid id)
        {
        }

        public void NotifyItemUpdated(Guid id, String version)
        {
            // For a known id, only the version is stored and NotifyChanged lets listeners see the
            // new RowVersion; an unknown id is ignored.
            PressureCap pressureCap = pressureCapService.PressureCaps.FirstOrDefault(i => i.Id == id);
            if (pressureCap != null)
            {
                pressureCap.RowVersion = version;
                pressureCap.NotifyChanged();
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
                PressureCap pressureCap = this.pressureCapService.PressureCaps.FirstOrDefault(i => i.Id == item.Id);
                // An id that already exists locally is skipped, so a repeated remote add does not
                // duplicate the cap.
                if (pressureCap == null)
                {
                    pressureCap = PressureCapFactory.Create(item.Element);
                    pressureCap.RowVersion = item.Version;

                    pressureCapService.AddPressureCap(pressureCap);
                    this.savePending = true;
                }
            }
            catch (Exception e)
            {
                // Parse or add failures go to Trace and are not rethrown; savePending is set only
                // after a successful add, so it stays unchanged here.
                Trace.WriteLine(string.Format("Failed to add new pressureCap from network: {0}", e.Message));
            }
        }

        public bool CanRemoveItem(Guid id)
        {
            return true;
        }

        public void RemoveItem(Guid id)
        {
            PressureCap pressureCap = this.pressureCapService.PressureCaps.FirstOrDefault(i => i.Id == id);
            // An unknown id is ignored and does not mark a save.
            if (pressureCap != null)
            {
                pressureCapService.RemovePressureCap(pressureCap);
                this.savePending = true;
            }
        }

        public void UpdateItem(SharedAsset item)
        {
            try
            {
                PressureCap pointSetToUpdate = this.pressureCapService.PressureCaps.FirstOrDefault(i => i.Id == item.Id);
                if (pointSetToUpdate != null)
                {
                    // The remote XML is parsed into a temporary cap whose values are copied onto
                    // the existing instance, so holders of that instance, such as this service's
                    // Changed handler, keep the same object.
                    PressureCap i = PressureCapFactory.Create(item.Element);
                    pointSetToUpdate.Update(i);

                    pointSetToUpdate.RowVersion = item.Version;
                    pointSetToUpdate.NotifyChanged();
                    this.savePending = true;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(string.Format("Failed to update pressureCap from network: {0}", e.Message));
            }

        }

        #endregion

        public bool UploadsLicensed
        {
            get
            {
                // Uploads need both a license and the subsea feature; if either is missing the
                // result is false.
                if (!appConfig.LicenseInfo.IsLicensed)
                    return false;

                return appConfig.AppFeatures.HasSubseaStructures;
            }
        }
    }
}
