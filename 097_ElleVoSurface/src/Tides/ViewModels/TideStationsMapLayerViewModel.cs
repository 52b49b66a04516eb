/*
 * Map layer holding one entity layer per tide station, kept in step with the tide service. The
 * constructor assigns TideService, whose setter hooks Added and Removed, and then adds a layer for
 * each current station. Added builds a named entity layer and a TideStationEntityLayerViewModel
 * unless one with that station's Id already exists. Removed removes the entry in
 * mapLayerViewModels with the same Id. Dispose disposes the child view models, clears the layer
 * and unhooks the events by setting TideService to null.
 */
using System.Linq;

namespace ElleVo.Surface.Tides.ViewModels
{
    public class TideStationsMapLayerViewModel : ElleVo.Maps.ViewModels.MapLayerViewModel
    {
        private ElleVo.Surface.Tides.Models.ITideService tideService;

        internal const string SerializationName = "Observations";

        public TideStationsMapLayerViewModel(
            ElleVo.Maps.MapLayer mapLayer,
            ElleVo.Surface.Tides.Models.ITideService service,
            System.Xml.Linq.XElement dataSetXElement = null)
            : base(mapLayer)
        {
            // Events are hooked before the initial load, and AddStationLayer's Id check stops a
            // station that arrives both ways from getting two layers.
            TideService = service;
            foreach (var station in TideService.GetStations())
            {
                AddStationLayer(station);
            }
        }

        private ElleVo.Surface.Tides.Models.ITideService TideService
        {
            get
            {
                return tideService;
            }

            set
            {
                // Assigning the same instance does nothing, so its handlers are not attached
                // twice; otherwise the old service is unhooked before the new one is hooked.
                if (tideService != value)
                {
                    if (tideService is not null)
                    {
                        tideService.Added -= OnAdded;
                        tideService.Removed -= OnRemoved;
                    }

                    tideService = value;

                    if (tideService is not null)
                    {
                        tideService.Added += OnAdded;
                        tideService.Removed += OnRemoved;
                    }
                }
            }
        }

        private void OnRemoved(object sender, ElleVo.Common.Events.EventArgs<ElleVo.NavViewCore.Tides.TideStation> e)
        {
            RemoveStationLayer(e.Value);
        }

        private void OnAdded(object sender, ElleVo.Common.Events.EventArgs<ElleVo.NavViewCore.Tides.TideStation> e)
        {
            AddStationLayer(e.Value);
        }

        private void AddStationLayer(ElleVo.NavViewCore.Tides.TideStation station, System.Xml.Linq.XElement dataSetsXElement = null)
        {
            var existing = mapEntityLayerViewModels.Where(s => s.Id == station.Id);
            if (!existing.Any())
            {
                // The entity layer is named after the station, keyed by its Id and added to this
                // map layer before it is wrapped.
                var dotLayer = MapLayer.CreateEntityLayer(station.Name, station.Id);
                MapLayer.AddLayer(dotLayer);
                AddMapEntityLayerViewModel(new TideStationEntityLayerViewModel(dotLayer, station, this.tideService));
            }
        }

        private void RemoveStationLayer(ElleVo.NavViewCore.Tides.TideStation sp)
        {
            // No match leaves everything unchanged.
            var existing = mapLayerViewModels.FirstOrDefault(i => i.Id == sp.Id);
            if (existing is not null)
            {
                MapLayer.RemoveMapLayer(existing.MapLayer);
                RemoveMapLayerViewModel(existing);
            }
        }

        public override System.Xml.Linq.XName XName
        {
            get
            {
                return SerializationName;
            }
        }

        public override void Dispose()
        {
            // Disposes over a copy, so changes to mapLayerViewModels during a child's Dispose do
            // not break the loop.
            foreach (var vm in mapLayerViewModels.ToArray())
            {
                vm.Dispose();
            }
            mapLayerViewModels.Clear();
            MapLayer.Clear();
            this.TideService = null;
            base.Dispose();
            // The field is already null here, so this assignment does nothing.
            TideService = null;
        }
    }
}
