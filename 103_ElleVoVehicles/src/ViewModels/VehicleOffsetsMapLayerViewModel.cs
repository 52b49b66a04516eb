using System;
using System.Linq;
using System.Windows.Media;
using ElleVo.Common.Events;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates a vehicle offsets map layer view model
    /// </summary>
    internal class VehicleOffsetsMapLayerViewModel : MapLayerViewModel
    {
        /// <summary>
        /// Fields are set before the offset layers are built, because each child layer takes
        /// vehicleBrush at construction time.
        /// </summary>
        private readonly Vehicle vehicle;
        private readonly SolidColorBrush vehicleBrush;

        /// <summary>
        /// Create an instance of a <see cref="VehicleOffsetsMapLayerViewModel"/>
        /// </summary>
        /// <param name="mapLayer">The <see cref="MapLayer"/> that is the owner of this view model</param>
        /// <param name="vehicle">The <see cref="Vehicle"/> to which the offsets belong</param>
        /// <param name="vehicleBrush">The <see cref="SolidColorBrush"/> to use to display the offset locations</param>
        public VehicleOffsetsMapLayerViewModel(MapLayer mapLayer, Vehicle vehicle, SolidColorBrush vehicleBrush) : base(mapLayer)
        {
            this.vehicle = vehicle;
            this.vehicleBrush = vehicleBrush;

            // Add offset location layers
            foreach (OffsetLocation offset in vehicle.OffsetLocations)
                AddOffsetLayer(offset);

            // These subscriptions are made only after the initial loop, so each existing offset
            // gets exactly one layer and later additions arrive through OffsetAdded.
            vehicle.OffsetAdded += OnOffsetAdded;
            vehicle.OffsetRemoved += OnOffsetRemoved;
        }

        private void OnOffsetAdded(object sender, ElleVo.Common.Events.EventArgs<OffsetLocation> e)
        {
            AddOffsetLayer(e.Value);
        }

        private void OnOffsetRemoved(object sender, ElleVo.Common.Events.EventArgs<OffsetLocation> e)
        {
            RemoveOffsetLayer(e.Value);
        }

        private void AddOffsetLayer(OffsetLocation offset)
        {
            // Add offset location view model
            MapLayer mapLayer = MapLayer.CreateMapLayer(offset.Name, offset.Id);
            // The child view model is registered before the layer is attached to the map, so it
            // already exists when the map starts to use the layer.
            OffsetLocationMapLayerViewModel offsetLocationMapLayerViewModel = new OffsetLocationMapLayerViewModel(mapLayer, offset, vehicleBrush);
            AddMapLayerViewModel(offsetLocationMapLayerViewModel);
            MapLayer.AddMapLayer(mapLayer);
        }

        /// <summary>
        /// The layer and its view model are both found by the offset Id, which is why layers are
        /// created with offset.Id. A null offset is ignored.
        /// </summary>
        private void RemoveOffsetLayer(OffsetLocation offset)
        {
            if (offset != null)
            {
                MapLayer.RemoveMapLayer(offset.Id);
                RemoveMapLayerViewModel(offset.Id);
            }
        }

        /// <summary>
        /// This refreshes only the offset children. Any other layer types held in
        /// mapLayerViewModels are skipped by OfType.
        /// </summary>
        public void UpdateLayer()
        {
            foreach (OffsetLocationMapLayerViewModel offsetMapLayerViewModel in mapLayerViewModels.OfType<OffsetLocationMapLayerViewModel>())
                offsetMapLayerViewModel.UpdateLayer();
        }
        /// <summary>
        /// This unhooks the vehicle events so the vehicle no longer keeps this layer alive, then the
        /// base releases the offset layers.
        /// </summary>
        public override void Dispose()
        {
            vehicle.OffsetAdded -= OnOffsetAdded;
            vehicle.OffsetRemoved -= OnOffsetRemoved;
            base.Dispose();
        }
    }
}
