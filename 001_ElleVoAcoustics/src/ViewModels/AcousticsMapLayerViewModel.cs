/*
 * Acts as the acoustic map layer and gives it one child "Beacons" layer, keyed by the beacon
 * service's Id. The child is built in the constructor and removed in Dispose, and both steps use
 * that Id as the key.
 */
using System.Xml.Linq;
using ElleVo.Common.Extensions;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics.Extensions;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.Events;
using ElleVo.Acoustics.Models;


namespace ElleVo.Acoustics.ViewModels
{
  class AcousticsMapLayerViewModel : MapLayerViewModel
  {
    private readonly AcousticsModule acousticService;

    /// <summary>
    /// Returned by XName through the implicit string-to-XName conversion.
    /// </summary>
    internal const string SerializationName = "Acoustics";

    public AcousticsMapLayerViewModel(MapLayer mapLayer, AcousticsModule acousticService) : base(mapLayer)
    {
      this.acousticService = acousticService;
        AddUsblBeaconsLayer();
    }

    public override XName XName
    {
      get { return SerializationName; }
    }
    private void AddUsblBeaconsLayer()
    {
        
        // The beacon service Id is the key that RemoveUsblBeaconsLayer later uses to find both
        // this layer and its view model.
        var beaconLayer = MapLayer.CreateMapLayer("Beacons", acousticService.BeaconService.Id);
        var beaconLayerViewModel = new BeaconsMapLayerViewModel(beaconLayer, acousticService.BeaconService);
        AddMapLayerViewModel(beaconLayerViewModel);
        MapLayer.AddMapLayer(beaconLayer);
    }

    private void RemoveUsblBeaconsLayer()
    {
        MapLayer.RemoveMapLayer(acousticService.BeaconService.Id);
        RemoveMapLayerViewModel(acousticService.BeaconService.Id);
    }

    public override void Dispose()
    {
        // Removes the child layer and its view model before the base class disposes this layer.
        RemoveUsblBeaconsLayer();
     
      base.Dispose();
    }
  }
}
