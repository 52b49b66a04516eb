/*
 * Keeps one waypoint view model for each map in the application-wide collection. Maps present at
 * construction are added at once, later additions and removals arrive through the base class
 * overrides, and a removed map's model is disposed.
 */
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Waypoints.ViewModels
{
    public class WaypointsMap3DxCollectionViewModel : Map3DxCollectionViewModel
    {

        private readonly IWaypointService waypointService;
        private readonly List<WaypointsMap3DxViewModel> mapModels = new List<WaypointsMap3DxViewModel>();

        public WaypointsMap3DxCollectionViewModel(IWaypointService waypointService)
        {
            this.waypointService = waypointService;
            foreach (var map3dx in Map3DxCollection.Instance)
            {
                AddMap(map3dx);
            }
        }

        protected override void OnMapAdded(MapControlModel map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(MapControlModel map3D)
        {
            // Models are matched to maps by reference.
            var model = mapModels.FirstOrDefault(i => i.Map3Dx == map3D);
            if (model != null)
            {
                model.Dispose();
                mapModels.Remove(model);
            }
        }

        private void AddMap(MapControlModel map3D)
        {
            // Any exception while building a map's model is discarded, and that map gets no entry.
            try
            {
                var model = new WaypointsMap3DxViewModel(map3D,waypointService);
                mapModels.Add(model);
            }
            catch { }
        }
    }
}
