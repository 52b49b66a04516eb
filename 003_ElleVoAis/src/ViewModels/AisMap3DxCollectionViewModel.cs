/*
 * Keeps one Vehicles3DxMap3DxItem for each 3D map, so AIS targets are drawn on every map in the
 * shared collection. The constructor covers maps that already exist, the add override covers maps
 * added later, and a removed map's item is disposed and dropped.
 */
using ElleVo.Ais.Models;
using ElleVo.Maps3DX;
using ElleVo.Maps3DX.ViewModels;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.Ais.ViewModels
{
    internal class AisMap3DxCollectionViewModel : Map3DxCollectionViewModel
    {
        private readonly List<Vehicles3DxMap3DxItem> mapModels;
        private readonly IAisService aisService;

        public AisMap3DxCollectionViewModel(IAisService aisService)
        {
            mapModels = new List<Vehicles3DxMap3DxItem>();
            this.aisService = aisService;
            foreach (var map in Map3DxCollection.Instance)
            {
                AddMap(map);
            }
        }

        protected override void OnMapAdded(MapControlModel map3Dx)
        {
            AddMap(map3Dx);
        }

        protected override void OnMapRemoved(MapControlModel map3Dx)
        {
            // Items are matched to the removed map by reference. A map with no item is ignored,
            // for example one whose item could not be created.
            var model = mapModels.FirstOrDefault(i => i.Map3Dx == map3Dx);
            if (model != null)
            {
                model.Dispose();
                mapModels.Remove(model);
            }
        }

        private void AddMap(MapControlModel map3Dx)
        {
            try
            {
                var mapItem = new Vehicles3DxMap3DxItem(map3Dx, aisService);
                mapModels.Add(mapItem);
            }
            catch
            {
            }
        }
    }
}
