/*
 * Keeps one tile-layer view model for each 3D map in the shared map collection. It starts with the
 * maps already present. The base class's add and remove hooks then create a view model when a map
 * appears and dispose it when the map goes away. A map that fails to build its view model is left
 * out of the list.
 */
using System.Collections.Generic;
using System.Linq;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.ViewModels;

namespace ElleVo.Tiles3D.ViewModels
{
    class TilesMap3dxCollectionViewModel : Map3DxCollectionViewModel
    {
        private readonly Tiles3DService service;

        private readonly List<TileSetsMap3DxViewModel> mapModels = new List<TileSetsMap3DxViewModel>();
        

        public TilesMap3dxCollectionViewModel(Tiles3DService service)
        {
            this.service = service;
            
            foreach (var map3D in Map3DxCollection.Instance)
            {
                AddMap(map3D);
            }
        }


        protected override void OnMapAdded(MapControlModel map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(MapControlModel map3D)
        {
            // Maps are matched by reference, since each view model is tied to one specific
            // `MapControlModel` instance.
            var model = mapModels.FirstOrDefault(i => ReferenceEquals(i.Map3Dx, map3D));

            if (model != null)
            {
                model.Dispose();
                mapModels.Remove(model);
            }
            
        }

        private void AddMap(MapControlModel map3D)
        {
            try
            {
                var model = new TileSetsMap3DxViewModel(map3D, service);
                mapModels.Add(model);
            }
            catch
            {
            }
        }
    }
}
