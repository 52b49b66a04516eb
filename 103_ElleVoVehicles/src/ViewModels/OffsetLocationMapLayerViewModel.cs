/*
 * Groups the map layers for one offset: one entity layer for the symbol and ellipse, and one for
 * the position history. Each is created with an id built from the offset Id and a fixed tag. It
 * keeps the map layer's name equal to the offset's name, passes UpdateLayer on to both children,
 * and on Dispose unsubscribes and disposes both.
 */
using System;
using System.Xml.Linq;
using System.Windows.Media;
using ElleVo.Common.Helpers;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{

    internal class OffsetLocationMapLayerViewModel : MapLayerViewModel
    {
        private readonly OffsetLocation offsetLocation;
        private readonly OffsetLocationMapEntityLayerViewModel offsetLocationMapEntityLayerViewModel;
        private readonly OffsetHistoryMapEntityLayerViewModel offsetHistoryMapEntityLayerViewModel;

        internal const string SerializationName = "Offset";

        public OffsetLocationMapLayerViewModel(MapLayer mapLayer, OffsetLocation offsetLocation, SolidColorBrush vehicleBrush) : base(mapLayer)
        {
            // Stored so Dispose can unsubscribe from the same instance.
            this.offsetLocation = offsetLocation;

            // Offset location entity
            offsetLocationMapEntityLayerViewModel = new OffsetLocationMapEntityLayerViewModel(CreateEntityLayer("Symbol", GuidUtility.Create(offsetLocation.Id, "SYMBOL")), offsetLocation, vehicleBrush);

            // Offset location history entity
            offsetHistoryMapEntityLayerViewModel = new OffsetHistoryMapEntityLayerViewModel(CreateEntityLayer("History", GuidUtility.Create(offsetLocation.Id, "HISTORY")), offsetLocation);

            // Each child also subscribes to ConfigChanged on its own; this handler only renames
            // the layer.
            offsetLocation.ConfigChanged += OnConfigChanged;
        }
        

        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Reads the name from the stored offset, not from the sender.
            MapLayer.LayerName = offsetLocation.Name;
        }

        public void UpdateLayer()
        {
            // Both children are updated on each call.
            offsetLocationMapEntityLayerViewModel.UpdateLayer();
            offsetHistoryMapEntityLayerViewModel.UpdateLayer();
        }

        public override XName XName => SerializationName;

        /// <summary>
        /// The base is disposed first, then the event is released, then both children are disposed.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            offsetLocation.ConfigChanged -= OnConfigChanged;
            offsetLocationMapEntityLayerViewModel.Dispose();
            offsetHistoryMapEntityLayerViewModel.Dispose();
        }
    }
}
