/*
 * Keeps one entity sublayer for each beacon that has a USBL sensor, keyed by the beacon's Id.
 * Beacons already in the service are added at construction, and the layer then follows the
 * service's Added and Removed events. When an event arrives on a thread other than the
 * dispatcher's, the work is queued on the dispatcher. Dispose unsubscribes from both events.
 */
using System;
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;


namespace ElleVo.Acoustics.ViewModels
{
  public class BeaconsMapLayerViewModel : MapLayerViewModel
  {
    private readonly IBeaconService beaconService;

    public BeaconsMapLayerViewModel(MapLayer mapLayer, IBeaconService beaconService) : base(mapLayer)
    {
      this.beaconService = beaconService;
      // Loads the existing beacons first, then subscribes to the Added and Removed events.
      foreach (var beacon in beaconService.Beacons)
        AddBeaconEntity(beacon);
      this.beaconService.Added += BeaconServiceOnAdded;
      this.beaconService.Removed += BeaconServiceOnRemoved;
    }

    private void BeaconServiceOnAdded(object sender, EventArgs<Beacon> e)
    {
      // Null beacons and beacons without a USBL sensor are dropped before any dispatching.
      // AddBeaconEntity repeats the check, so direct calls are filtered too.
      if (e.Value == null || !e.Value.HasUsblSensor)
        return;

      // If CheckAccess is false the caller is on another thread, so the add is queued on the
      // dispatcher without waiting. Otherwise it runs immediately.
      if (!currentDispatcher.CheckAccess())
        currentDispatcher.InvokeWithoutBlocking(() =>
        {
          AddBeaconEntity(e.Value);
        });
      else
        AddBeaconEntity(e.Value);
    }

    private void BeaconServiceOnRemoved(object sender, EventArgs<Beacon> e)
    {
      if (e.Value == null || !e.Value.HasUsblSensor)
        return;

      if (!currentDispatcher.CheckAccess())
        currentDispatcher.InvokeWithoutBlocking(() =>
        {
          RemoveBeaconEntity(e.Value);
        });
      else
        RemoveBeaconEntity(e.Value);
    }

    private void AddBeaconEntity(Beacon beacon)
    {
      if (beacon == null || !beacon.HasUsblSensor)
        return;

      // The layer is keyed by beacon.Id, the same key RemoveBeaconEntity matches on.
      var entityLayer = MapLayer.CreateEntityLayer(beacon.Name, beacon.Id);
      var entityLayerViewModel = new UsblBeaconMapEntityLayerViewModel(entityLayer, beacon);
      AddMapEntityLayerViewModel(entityLayerViewModel);
      MapLayer.AddLayer(entityLayer);
    }

    private void RemoveBeaconEntity(Beacon beacon)
    {
      if (beacon == null || !beacon.HasUsblSensor)
        return;

      // Finds the view model by beacon Id. If there is no match, for example a beacon that was
      // never added, nothing happens.
      var entityLayerViewModel =
        mapEntityLayerViewModels.FirstOrDefault(i => i.Id == beacon.Id);
      if (entityLayerViewModel == null)
        return;
      // Removes the map layer first and then drops its view model.
      MapLayer.RemoveLayer(entityLayerViewModel.EntityLayer, true);
      RemoveMapEntityLayerViewModel(entityLayerViewModel);
    }

    public override void Dispose()
    {
      // Unsubscribing stops the service from invoking these handlers, and from holding a reference
      // to this layer through them, after disposal.
      beaconService.Added -= BeaconServiceOnAdded;
      beaconService.Removed -= BeaconServiceOnRemoved;
      base.Dispose();
    }
  }
}
