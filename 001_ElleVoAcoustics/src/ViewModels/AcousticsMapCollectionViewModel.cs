/*
 * Gives every map an "Acoustic" layer with an acoustics layer view model. Maps already in the
 * shared collection are handled at construction, and maps added later arrive through OnMapAdded.
 */
using System;
using System.Linq;
using ElleVo.Acoustics.Models;
using ElleVo.Maps;


namespace ElleVo.Acoustics.ViewModels
{
  class AcousticsMapCollectionViewModel : MapCollectionViewModel
  {
    private readonly AcousticsModule acousticService;

    public AcousticsMapCollectionViewModel(AcousticsModule acousticService)
    {
      this.acousticService = acousticService ?? throw new ArgumentNullException();
      // ToArray takes a snapshot, so the loop walks a fixed copy of the shared collection.
      foreach (var map in MapCollection.Instance.ToArray())
        AddMap(map);
    }

    protected override void OnMapAdded(Map map)
    {
      AddMap(map);
    }

    private void AddMap(Map map)
    {
      var mapLayer = map.CreateMapLayer("Acoustic");
      mapLayer.ZIndex = 90;
      map.AddLayer(mapLayer);
      ViewModels.Add(new AcousticsMapLayerViewModel(mapLayer, acousticService));
    }
  }
}
