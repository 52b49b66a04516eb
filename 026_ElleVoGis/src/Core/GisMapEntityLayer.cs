using ElleVo.Common.Extensions;
using ElleVo.Gis.Layers;
using ElleVo.Maps;
using System;
using System.Windows.Controls;

namespace ElleVo.Gis.Core
{
    /// <summary>
    /// Represents a GIS map layer that contains map entities
    /// </summary>
    internal abstract class GisMapEntityLayer : MapEntityLayer, IDisposable
    {
        /// <summary>
        /// The layer subscribes to the config's ConfigChanged, so the config holds a reference to
        /// this layer until Dispose unsubscribes.
        /// </summary>
        protected GisMapEntityLayer(Map map, VectorGisLayer vectorGisLayer, MapLayer parentLayer = null)
            : base(map, vectorGisLayer.Id, vectorGisLayer.LayerName, parentLayer)
        {
            VectorGisLayer = vectorGisLayer;
            // ZIndex follows the layer's sequence number, so drawing order matches layer order.
            // SetCurrentValue leaves any existing binding on ZIndex in place.
            SetCurrentValue(ZIndexProperty, VectorGisLayer.VectorGisLayerConfig.SequenceNumber);
            vectorGisLayer.ConfigChanged += OnConfigChanged;
        }

        // Expose the underlying VectorGisLayer instance for derived classes
        public VectorGisLayer VectorGisLayer { get; }

        // Some utility constants 
        public static double DistanceToleranceMultiplier = 2;

        // Some utility constants
        public static double CullLengthMultiplier = 3;

        // Some utility constants
        public static double MinReductionTolerance = 1e-7;

        // Some utility constants
        public static double HexGridMultiplier = 5;

        /// <summary>
        /// Applies config changes without blocking the UI thread
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnConfigChanged(object sender, EventArgs e)
        {
            // Dependency properties and Render need the layer's dispatcher thread, but the config
            // event may be raised elsewhere.
            Dispatcher.InvokeWithoutBlocking(() =>
            {
                SetValue(ZIndexProperty, VectorGisLayer.VectorGisLayerConfig.SequenceNumber);
                Render();
            });
        }

        /// <summary>
        /// Only unsubscribes from config changes. Skipping it keeps this layer reachable through
        /// the config.
        /// </summary>
        public void Dispose()
        {
            VectorGisLayer.ConfigChanged -= OnConfigChanged;
        }
    }
}
