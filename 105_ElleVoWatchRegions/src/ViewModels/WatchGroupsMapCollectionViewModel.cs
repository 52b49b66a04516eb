/*
 * Adds a 'Watch Groups' layer at z-index 50 to each map already in the shared map collection and
 * to each map added later. Each layer is wrapped in a layer view model tied to the watch group
 * service.
 */
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.WatchRegions.Models;
using System.Linq;

namespace ElleVo.WatchRegions.ViewModels
{
  internal class WatchGroupsMapCollectionViewModel : MapCollectionViewModel
  {
    private readonly IWatchGroupService watchGroupService;

    public WatchGroupsMapCollectionViewModel(IWatchGroupService watchGroupService)
    {
      this.watchGroupService = watchGroupService;

      var maps = MapCollection.Instance.ToArray(); // we make a clone in case we fuddle something up
      foreach (var m in maps)
        AddMap(m);
    }

    protected override void OnMapAdded(Map map)
    {
      AddMap(map);
    }


    private void AddMap(Map map)
    {
      var mapLayer = map.CreateMapLayer("Watch Groups", null);
      mapLayer.ZIndex = 50;
      map.AddLayer(mapLayer);
      ViewModels.Add(new WatchGroupsMapLayerViewModel(mapLayer, watchGroupService));
    }
  }
}
