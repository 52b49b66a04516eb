/*
 * Keeps the single exclusion-zone configuration in step with the network, using
 * `SharedAssetSync.DoSync` inside a job that `LoadTimer` schedules. A local config change flagged
 * `IsUpdated` schedules a sync 1000 to 1499 ms later. A pub/sub notice from another instance
 * schedules one after a randomized delay. Incoming data arrives only through `UpdateItem`, because
 * there is just one item, so add and remove do nothing. Local writes set `savePending`, and
 * `NotifySynchronizationEnding` then saves the config once per pass.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ElleVo.Common;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using ElleVo.NavViewCore.Guidance;
using ElleVo.NetworkService.DataLinks.Models;
using ElleVo.NetworkService.Models;
using ElleVo.WatchRegions.Models;
using ElleVo.Guidance.Models;
using System.Diagnostics;

namespace ElleVo.WatchRegions.NetworkServices
{
  internal class ExclusionZoneSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd
  {
    private const string ServiceName = "Exclusion Zone synchronization";

    /// <summary>
    /// These fixed ids identify the service and the asset type that `AssetTypeId` reports.
    /// </summary>
    private static readonly Guid ServiceId = new Guid("{5848DFE6-3070-4AE9-9425-18DA3B5D6A71}");
    private static readonly Guid WatchGroupTypeId = new Guid("{33379C39-C9C4-4E94-BFFB-F341E188FA7A}");
    private const string WatchGroupTypeNamespace = "exclusionZone";

    private readonly IExclusionZoneService exclusionZoneService;
    private readonly IGuidanceObjectService guidanceObjectService;
    private readonly IWebServiceController webServiceController;
    private readonly IGuidanceServiceEx guidanceService;
    private readonly object syncLock;
    private readonly List<Guid> itemsToRemove;
    /// <summary>
    /// Set whenever a sync pass changes the local config, and cleared after the single save at the
    /// end of the pass, so several updates in one pass cause one write.
    /// </summary>
    private bool savePending;

    public ExclusionZoneSyncService(IExclusionZoneService exclusionZoneService, IWebServiceController webServiceController, IGuidanceObjectService guidanceObjectServic, IGuidanceServiceEx guidanceService)
    : base(webServiceController.JobRunner)
    {
      this.exclusionZoneService = exclusionZoneService;
      guidanceObjectService = guidanceObjectServic;
      this.webServiceController = webServiceController;
      this.guidanceService = guidanceService;
      // A fresh id for each instance. `OnRemoteChange` compares it with the sender so that this
      // instance ignores its own published changes.
      LocalServiceId = Guid.NewGuid();

      syncLock = new object();
      itemsToRemove = new List<Guid>();
    }

    public override Guid Id => ServiceId;
    public override string Name => ServiceName;
    public override string Description => ServiceName;
    public Guid AssetTypeId => WatchGroupTypeId;
    public string AssetTypeNamespace => WatchGroupTypeNamespace;
    public Guid LocalServiceId { get; }
    /// <summary>
    /// Always exactly one asset, built from the current config on each read.
    /// </summary>
    public IEnumerable<ISharedAsset> LocalItems => new List<ISharedAsset> { new ExclusionSettingsAsset(exclusionZoneService.GetConfig()) };

    public IEnumerable<Guid> ItemsToRemove => itemsToRemove;

    public void OnRemoteChange(string channel, Guid sender)
    {
      // Messages from this instance are ignored. Other senders trigger a sync after a base delay
      // of 500 to 1499 ms, which is then passed through `Random()`.
      if (sender != LocalServiceId)
        LoadTimer(TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(500, 1500)).Random());
    }

  
    /// <summary>
    /// Both change sources are hooked before `LoadTimer(TimeSpan.Zero)` schedules the first sync
    /// with no delay.
    /// </summary>
    public void Load()
    {
      exclusionZoneService.ConfigChanged += OnConfigChanged;

      webServiceController.PubSubClient.Subscribe<Guid>(webServiceController.GetNamespace(AssetTypeNamespace), OnRemoteChange);

      LoadTimer(TimeSpan.Zero);
    }

    private void OnConfigChanged(object sender, EventArgs e)
    {
      // Only a sender that is the exclusion-zone service and reports `IsUpdated` schedules a sync.
      if (sender is IExclusionZoneService es && es.IsUpdated)
        LoadTimer(TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(1000, 1500)));
    }

    /// <summary>
    /// Detaches only the local `ConfigChanged` handler.
    /// </summary>
    public void Unload()
    {
      exclusionZoneService.ConfigChanged -= OnConfigChanged;
    }

    private void DoSync(CancellationToken cancellationToken)
    {
      lastMessage = "Synchronize exclusion zones.";
      lastUpdateTime = TimeController.SystemNow;
      // Records the status text and time in the base fields, then hands this object to the shared
      // sync routine as its `IAssetSyncService`.
      SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
    }

    protected override Job CreateJob()
    {
        // The job runs `DoSync` and reports to the base class's completion and exception handlers.
        return new JobEx(DoSync, HandleJobCompleted, HandleJobException);
    }

    public void NotifySynchronizationStarting()
    {
    }

    public void NotifySynchronizationEnding()
    {
      // Saves only when this pass changed something, then clears the flag.
      if (savePending)
      {
        exclusionZoneService.SaveConfig();
        savePending = false;
      }
    }

    public void NotifyItemRemoved(Guid id)
    {
      lock (syncLock)
        itemsToRemove.Remove(id);
    }

    public void NotifyItemUpdating(Guid id)
    {
    }

    public void NotifyItemUpdated(Guid id, string version)
    {
      // Stores the version the sync engine reports, raises the change notice, and marks the config
      // for saving at the end of the pass.
      exclusionZoneService.RowVersion = version;
      exclusionZoneService.NotifyConfigChanged();
      savePending = true;
    }

    /// <summary>
    /// Adds are accepted but ignored, since the single config is only ever updated.
    /// </summary>
    public bool CanAddItem(Guid id) => true;

    public void AddItem(SharedAsset item)
    {

    }

    public bool CanRemoveItem(Guid id) => true;

    public void RemoveItem(Guid id)
    {
    }

    public void UpdateItem(SharedAsset item)
    {
      try
      {
        // The asset's version overrides whatever `RowVersion` the JSON held before the config is
        // replaced. Any failure is logged and swallowed, so it does not propagate to the sync
        // routine.
        var watchGroupConfig = ExclusionSettingsAsset.CreateFromXElement(item.Element);
        watchGroupConfig.RowVersion = item.Version;
        exclusionZoneService.UpdateConfig(watchGroupConfig);
       
        savePending = true;
      }
      catch (Exception e)
      {
        Trace.WriteLine("Failed to update exclusion zones from network: " + e.Message);
      }
    }
    /// <summary>
    /// Uploads are always reported as licensed.
    /// </summary>
    public bool UploadsLicensed => true;
  }
}
