/*
 * Keeps one ADCP wrapper per 3D map. Maps already in the shared collection are wrapped when this
 * is constructed, maps added later are wrapped through OnMapAdded, and a removed map's wrapper is
 * disposed and dropped.
 */
using System.Linq;
using ElleVo.AdcpProfiler.Models;
using ElleVo.Maps3D;
using ElleVo.Maps3D.Models;
using ElleVo.Maps3D.ViewModels;
using System.Collections.Generic;

namespace ElleVo.AdcpProfiler.ViewModels
{
    class AdcpMap3DCollectionViewModel : Map3DCollectionViewModel
    {
        private readonly IAdcpService adcpService;
        private List<AdcpsMap3DViewModel> mapModels;

        public AdcpMap3DCollectionViewModel(IAdcpService adcpService)
        {
            this.adcpService = adcpService;
            mapModels = new List<AdcpsMap3DViewModel>();
            foreach (var map3D in Map3DCollection.Instance)
            {
                AddMap(map3D);
            }
        }

        protected override void OnMapAdded(Map3D map3D)
        {
            AddMap(map3D);
        }

        protected override void OnMapRemoved(Map3D map3D)
        {
            // Matches the map by reference, and a map that has no wrapper is ignored.
            var model = mapModels.FirstOrDefault(i => i.Map3D == map3D);
            if (model != null)
            {
                model.Dispose();
                mapModels.Remove(model);
            }
        }

        private void AddMap(Map3D map3D)
        {
            // If building the wrapper throws, the map gets no entry in mapModels, so later removal
            // of that map finds nothing.
            try
            {
                var model = new AdcpsMap3DViewModel(map3D, adcpService);
                mapModels.Add(model);
            }
            catch
            {
            }
        }

        public override void Dispose()
        {
            base.Dispose();
        }
    }
}
