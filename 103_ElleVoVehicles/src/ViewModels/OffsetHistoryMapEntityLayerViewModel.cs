using System;
using System.Xml.Linq;
using System.Windows;
using ElleVo.Maps;
using ElleVo.Maps.ViewModels;
using ElleVo.Vehicles.Models;

namespace ElleVo.Vehicles.ViewModels
{
    /// <summary>
    /// Encapsulates the Offset History map layer eview model
    /// </summary>
    internal class OffsetHistoryMapEntityLayerViewModel : MapEntityLayerViewModel
    {
        /// <summary>
        /// The offset location
        /// </summary>
        private readonly OffsetLocation offsetLocation;

        /// <summary>
        /// The associated Offset history
        /// </summary>
        private readonly MapSymbolCollectionEntity historyEntity;

        /// <summary>
        /// Gets serialization name
        /// </summary>
        internal const string SerializationName = "History";

        /// <summary>
        /// Creates an instance of the Offset View Model
        /// </summary>
        public OffsetHistoryMapEntityLayerViewModel(MapEntityLayer entityLayer, OffsetLocation offsetLocation) : base(entityLayer)
        {
            // Create data symbol
            historyEntity = new MapSymbolCollectionEntity(entityLayer.Map)
            {
                ScaleSymbol = true,
                Points = offsetLocation.PositionHistory
            };

            // Config is applied before AddVisual, so the trail is first drawn with its configured
            // style.
            historyEntity.UpdateConfig(offsetLocation.HistoryConfig);
            entityLayer.AddVisual(historyEntity);

            // The field is set after the entity is built and before the events are hooked, so the
            // handlers never see a null offset.
            this.offsetLocation = offsetLocation;

            offsetLocation.ConfigChanged += OnConfigChanged;
            offsetLocation.HistoryConfigChanged += OnHistoryConfigChanged;
        }

        private void OnConfigChanged(object sender, EventArgs e)
        {
            if (!(sender is OffsetLocation location))
                return;

            // Update config
            historyEntity.UpdateConfig(location.HistoryConfig);

            // Notify changes
            historyEntity.Render();
        }

        /// <summary>
        /// Unlike OnConfigChanged, this handler does not call Render. The new style appears on the
        /// next redraw.
        /// </summary>
        private void OnHistoryConfigChanged(object sender, EventArgs e)
        {
            if (sender is OffsetLocation location)
                historyEntity.UpdateConfig(location.HistoryConfig);
        }

        /// <summary>
        /// Update the displayed symbols
        /// </summary>
        public override void UpdateLayer()
        {
            OffsetLocation location = offsetLocation;

            if (location != null)
            {
                // Clearing Points while history is hidden stops the trail from being drawn at all.
                // The history list itself is not touched.
                historyEntity.Points = location.HistoryConfig.IsVisible ? location.PositionHistory : null;
            }
        }

        /// <summary>
        /// Returns the XName of the entity layer.
        /// </summary>
        /// <remarks>This determines how the layer is serialized to XML.</remarks>
        public override XName XName => SerializationName;

        public override void Dispose()
        {
            base.Dispose();

            offsetLocation.ConfigChanged -= OnConfigChanged;
            offsetLocation.HistoryConfigChanged -= OnHistoryConfigChanged;
        }

    }
}
