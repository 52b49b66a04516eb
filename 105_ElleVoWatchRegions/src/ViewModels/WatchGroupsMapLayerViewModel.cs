/*
 * Builds two levels of map layers for watch groups. The top view model keeps one child layer per
 * group in step with the service's add and remove events, posting both to the application
 * dispatcher at background priority. Each child keeps one entity layer per region of its group and
 * rebuilds them all when the group config changes. It pushes triggered flags to them on
 * triggered-state events and also from a 5-second timer. Dispose on either level unhooks the
 * events it subscribed to.
 */
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.WatchRegions.Models;
using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Xml.Linq;
using ElleVo.Common.Helpers;

namespace ElleVo.WatchRegions.ViewModels
{
  internal class WatchGroupsMapLayerViewModel : MapLayerViewModel
  {
    public const string SerializationName = "WatchGroups";

    public WatchGroupsMapLayerViewModel(MapLayer mapLayer, IWatchGroupService watchGroupService) : base(mapLayer)
    {
      // A null service is rejected before any subscription is made.
      WatchGroupService = watchGroupService ?? throw new ArgumentNullException();
      foreach (var watchGroup in WatchGroupService.WatchGroups)
        AddWatchGroupEntity(watchGroup);

      WatchGroupService.WatchGroupAdded += OnWatchGroupAdded;
      WatchGroupService.WatchGroupRemoved += OnWatchGroupRemoved;
    }

    private IWatchGroupService WatchGroupService { get; }


    private void OnWatchGroupAdded(object sender, WatchGroupEventArgs e) => AddWatchGroupEntity(e.WatchGroup);
    private void OnWatchGroupRemoved(object sender, WatchGroupEventArgs e) => RemoveWatchGroupEntity(e.WatchGroup);


    private void AddWatchGroupEntity(WatchGroup watchGroup)
    {
      System.Windows.Application.Current.Dispatcher
        .InvokeWithoutBlocking(() =>
        {
          // The group Id is given to the child layer so RemoveWatchGroupEntity can find it again
          // by Id.
          var mapLayer = CreateMapLayer(watchGroup.Name, watchGroup.Id);
          var viewModel = new WatchGroupLayerViewModel(watchGroup, mapLayer);
          AddMapLayerViewModel(viewModel);
        }, System.Windows.Threading.DispatcherPriority.Background);
    }

    private void RemoveWatchGroupEntity(WatchGroup watchGroup)
    {
      System.Windows.Application.Current.Dispatcher
        .InvokeWithoutBlocking(() =>
        {
          var found =
            mapLayerViewModels.FirstOrDefault(i => i.Id == watchGroup.Id);
          // A group with no matching layer is ignored.
          if (found != null)
          {
            MapLayer.RemoveMapLayer(found.MapLayer);
            RemoveMapLayerViewModel(found);
          }
        }, System.Windows.Threading.DispatcherPriority.Background);
    }

    public override XName XName => SerializationName;

    public override void Dispose()
    {
      WatchGroupService.WatchGroupAdded -= OnWatchGroupAdded;
      WatchGroupService.WatchGroupRemoved -= OnWatchGroupRemoved;

      base.Dispose();
    }
  }

  internal class WatchGroupLayerViewModel : MapLayerViewModel
  {
    private readonly System.Threading.Timer updateTimer;


    public WatchGroupLayerViewModel(WatchGroup watchGroup, MapLayer layer) : base(layer)
    {
      WatchGroup = watchGroup;

      UpdateRegionLayers();

      WatchGroup.ConfigChanged += OnWatchGroupConfigChanged;
      WatchGroup.TriggeredStateChanged += OnWatchGroupTriggeredStateChanged;

      // First fires after 5 seconds and then every 5 seconds on a thread-pool thread, whether or
      // not any triggered event arrives.
      updateTimer = new Timer(_ => UpdateRegions(), null, 5000, 5000);
    }

    public WatchGroup WatchGroup { get; }


    private void OnWatchGroupConfigChanged(object sender, EventArgs e)
    {
      currentDispatcher.InvokeWithoutBlocking(() =>
      {
        if (WatchGroup.Name != MapLayer.Name)
          MapLayer.LayerName = WatchGroup.Name;

        UpdateRegionLayers();
      }, System.Windows.Threading.DispatcherPriority.Background);
    }

    private void OnWatchGroupTriggeredStateChanged(object sender, EventArgs e)
    {
      currentDispatcher.InvokeWithoutBlocking(() =>
      {
        try
        {
          // Loops over a copied array, and each layer's update is posted again through Invoke at
          // normal priority.
          foreach (var entityLayer in mapEntityLayerViewModels.OfType<WatchGroupRegionEntityLayerViewModel>().ToArray())
          {
            Invoke(() =>
            {
              var isTriggered = WatchGroup.TriggeredRegions.Contains(entityLayer.Region);
              entityLayer.UpdateIsTriggered(isTriggered);
            }, System.Windows.Threading.DispatcherPriority.Normal);
          }
        }
        catch
        {
        }
      }, System.Windows.Threading.DispatcherPriority.Background);
    }

    private void RemoveRegionLayers()
    {
      // Each region layer is taken off the map layer, disposed and removed from the list; the loop
      // runs over a copy because the list changes inside it.
      foreach (var layerViewModel in mapEntityLayerViewModels.ToArray())
      {
        MapLayer.RemoveLayer(layerViewModel.EntityLayer, true);
        layerViewModel.Dispose();
        RemoveMapEntityLayerViewModel(layerViewModel);
      }
    }

    /// <summary>
    /// Runs on the timer thread, and errors are swallowed so the timer keeps firing.
    /// UpdateIfRequired is called on each layer after its triggered flag is set.
    /// </summary>
    private void UpdateRegions()
    {
      try
      {
        var triggeredRegions = WatchGroup.TriggeredRegions;

        var layers = mapEntityLayerViewModels.OfType<WatchGroupRegionEntityLayerViewModel>().ToArray();
        foreach (var entityLayer in layers)
        {
          var isTriggered = triggeredRegions.Contains(entityLayer.Region);
          entityLayer.UpdateIsTriggered(isTriggered);
          entityLayer.UpdateIfRequired();
        }
      }
      catch
      {
      }
    }

    /// <summary>
    /// Full rebuild: every existing region layer is removed first, so regions deleted from the
    /// group disappear. Each new layer gets both the normal and the triggered graphics from the
    /// group config.
    /// </summary>
    private void UpdateRegionLayers()
    {
      RemoveRegionLayers();

      foreach (var region in WatchGroup.Regions)
      {
        var mapEntityLayer = MapLayer.CreateEntityLayer(new UniqueName(region.Name, region.Id));
        MapLayer.AddLayer(mapEntityLayer);
        var viewModel = new WatchGroupRegionEntityLayerViewModel(region,
          mapEntityLayer,
          WatchGroup.Config.RegionGraphics, WatchGroup.Config.TriggeredRegionGraphics);
        AddMapEntityLayerViewModel(viewModel);
      }
    }

    public override void Dispose()
    {
      // Stops further timer ticks before the region layers are removed.
      updateTimer.Change(Timeout.Infinite, Timeout.Infinite);

      WatchGroup.ConfigChanged -= OnWatchGroupConfigChanged;
      WatchGroup.TriggeredStateChanged -= OnWatchGroupTriggeredStateChanged;

      RemoveRegionLayers();

      base.Dispose();
    }
  }
}
