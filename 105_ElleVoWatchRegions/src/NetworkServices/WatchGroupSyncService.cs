/*
 * Keeps the local collection of watch groups in step with the network through
 * `SharedAssetSync.DoSync`, run in a job that `LoadTimer` schedules. A group that is added,
 * removed or edited with `IsUpdated` set schedules a sync 1000 to 1499 ms later. Removed ids wait
 * in `itemsToRemove` until the sync engine confirms them through `NotifyItemRemoved`. During a
 * pass the engine reads `LocalItems` and `ItemsToRemove` and calls `AddItem`, `UpdateItem` and
 * `RemoveItem`. Those changes set `savePending`, and `NotifySynchronizationEnding` writes them
 * once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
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
  internal class WatchGroupSyncService : ReliableDataLink, IAssetSyncService, INotifyOnStartAndEnd
  {
    private const string ServiceName = "Watch group synchronization";

    private static readonly Guid ServiceId = new Guid("{75EE5AE6-664E-4929-8641-7E5ED4B869C4}");
    private static readonly Guid WatchGroupTypeId = new Guid("{F7DC0213-0541-4167-BBFE-0810316CD8F4}");
    private const string WatchGroupTypeNamespace = "watchGroup";

    private readonly IWatchGroupService watchGroupService;
    private readonly IGuidanceObjectService guidanceObjectService;
    private readonly IWebServiceController webServiceController;
    private readonly IGuidanceServiceEx guidanceService;
    private readonly object syncLock;
    /// <summary>
    /// This list is changed only under `syncLock`, by the removed-group handler, by
    /// `NotifyItemRemoved` and by the copy taken in `ItemsToRemove`.
    /// </summary>
    private readonly List<Guid> itemsToRemove;
    private bool savePending;

    public WatchGroupSyncService(IWatchGroupService watchGroupService, IWebServiceController webServiceController, IGuidanceObjectService guidanceObjectServic, IGuidanceServiceEx guidanceService)
    : base(webServiceController.JobRunner)
    {
      this.watchGroupService = watchGroupService;
      guidanceObjectService = guidanceObjectServic;
      this.webServiceController = webServiceController;
      this.guidanceService = guidanceService;
      // A fresh id for each instance, used in `OnRemoteChange` to skip this instance's own
      // notifications.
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
    /// `Select` runs again on each enumeration, so the caller always sees the current groups.
    /// </summary>
    public IEnumerable<ISharedAsset> LocalItems => watchGroupService.WatchGroups.Select(item => new WatchGroupAsset(item.Config));

    /// <summary>
    /// Returns a copy taken under the lock, so the caller can enumerate it while handlers add or
    /// remove ids.
    /// </summary>
    public IEnumerable<Guid> ItemsToRemove { get { lock (syncLock) { return itemsToRemove.ToList(); } } }

    private void OnWatchGroupChanged(object sender, EventArgs e)
    {
      // Only edits whose config reports `IsUpdated` schedule a sync.
      if (sender is WatchGroup wg && wg.Config.IsUpdated)
        LoadTimer(TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(1000, 1500)));
    }

    private void OnWatchGroupRemoved(object sender, WatchGroupEventArgs e)
    {
      // The handler is detached before the id is queued, so the removed group no longer triggers
      // syncs.
      e.WatchGroup.ConfigChanged -= OnWatchGroupChanged;
      lock (syncLock)
        itemsToRemove.Add(e.WatchGroup.Id);

      LoadTimer(TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(1000, 1500)));
    }

    private void OnWatchGroupAdded(object sender, WatchGroupEventArgs e)
    {
      // New groups are watched for later edits, and a sync is scheduled to upload them.
      e.WatchGroup.ConfigChanged += OnWatchGroupChanged;
      LoadTimer(TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(1000, 1500)));
    }

    public void OnRemoteChange(string channel, Guid sender)
    {
      // Notices from this instance are skipped. Others schedule a sync after a base delay of 500
      // to 1499 ms, which is passed through `Random()`.
      if (sender != LocalServiceId)
        LoadTimer(TimeSpan.FromMilliseconds(StaticRandom.Instance.Next(500, 1500)).Random());
    }

    public void Load()
    {
      // Existing groups are hooked first, then collection events and remote notices, and finally
      // an immediate first sync is scheduled.
      foreach (var watchGroup in watchGroupService.WatchGroups)
        watchGroup.ConfigChanged += OnWatchGroupChanged;

      watchGroupService.WatchGroupAdded += OnWatchGroupAdded;
      watchGroupService.WatchGroupRemoved += OnWatchGroupRemoved;

      webServiceController.PubSubClient.Subscribe<Guid>(webServiceController.GetNamespace(AssetTypeNamespace), OnRemoteChange);

      LoadTimer(TimeSpan.Zero);
    }

    /// <summary>
    /// Detaches the collection events and the handler on each current group.
    /// </summary>
    public void Unload()
    {
      watchGroupService.WatchGroupAdded -= OnWatchGroupAdded;
      watchGroupService.WatchGroupRemoved -= OnWatchGroupRemoved;
      foreach (var watchGroup in watchGroupService.WatchGroups)
        watchGroup.ConfigChanged -= OnWatchGroupChanged;
    }

    private void DoSync(CancellationToken cancellationToken)
    {
      lastMessage = "Synchronize watchGroups.";
      lastUpdateTime = TimeController.SystemNow;
      // Records the status text and time, then runs the shared sync with this object as the asset
      // service.
      SharedAssetSync.DoSync(this, webServiceController, cancellationToken);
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
      // Writes once per pass, and only if the pass changed something.
      if (savePending)
      {
        watchGroupService.SaveConfig();
        savePending = false;
      }
    }

    public void NotifyItemRemoved(Guid id)
    {
      // `List.Remove` drops the first matching id and does nothing if the id is absent.
      lock (syncLock)
        itemsToRemove.Remove(id);
    }

    public void NotifyItemUpdating(Guid id)
    {
    }

    public void NotifyItemUpdated(Guid id, string version)
    {
      // An unknown id is ignored. Otherwise the group takes the reported version and raises its
      // change notice.
      var wg = watchGroupService.WatchGroups.FirstOrDefault(i => i.Id == id);
      if (wg != null)
      {
        wg.Config.RowVersion = version;
        wg.NotifyConfigChanged();
      }
    }

    public bool CanAddItem(Guid id) => true;

    public void AddItem(SharedAsset item)
    {
      try
      {
        // Ids already present are skipped, so a repeated add never creates a second group. The
        // asset's version replaces the one in the JSON.
        if (watchGroupService.WatchGroups.FirstOrDefault(i => i.Id == item.Id) == null)
        {
          var watchGroupConfig = WatchGroupAsset.CreateFromXElement(item.Element);
          watchGroupConfig.RowVersion = item.Version;
          watchGroupService.AddWatchGroup(new WatchGroup(watchGroupConfig, guidanceObjectService, guidanceService));
         
          savePending = true;
        }
      }
      catch (Exception e)
      {
        // Errors while parsing or adding are logged and not rethrown.
        Trace.WriteLine("Failed to add new watchGroup from network: " + e.Message);
      }
    }

    public bool CanRemoveItem(Guid id) => true;

    public void RemoveItem(Guid id)
    {
      // An unknown id changes nothing and leaves `savePending` unset.
      var wg = watchGroupService.WatchGroups.FirstOrDefault(i => i.Id == id);
      if (wg != null)
      {
        watchGroupService.RemoveWatchGroup(wg);
        savePending = true;
      }
    }

    public void UpdateItem(SharedAsset item)
    {
      try
      {
        // Only existing groups are updated. An update for an unknown id is ignored and does not
        // add a group.
        var wg = watchGroupService.WatchGroups.FirstOrDefault(i => i.Id == item.Id);
        if (wg != null)
        {
          var watchGroupConfig = WatchGroupAsset.CreateFromXElement(item.Element);
          watchGroupConfig.RowVersion = item.Version;
          wg.UpdateConfig(watchGroupConfig);
          savePending = true;
        }
      }
      catch (Exception e)
      {
        Trace.WriteLine("Failed to update watchGroup from network: " + e.Message);
      }
    }

    public bool UploadsLicensed => true;
  }
}
