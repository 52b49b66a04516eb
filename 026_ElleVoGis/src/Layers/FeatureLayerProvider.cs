using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace ElleVo.Gis.Layers
{
    /// <summary>
    /// Provides queries the collection of IGisLayer to return
    /// only those that are IFeatureLayers.
    /// </summary>
    [Export(typeof(IFeatureLayerProvider))]
    internal class FeatureLayerProvider : IFeatureLayerProvider
    {
        #region Private Members

        private readonly IGisLayerService _gisLayerService;

        #endregion Private Members

        #region Constructors

        [ImportingConstructor]
        public FeatureLayerProvider(IGisLayerService gisLayerService)
        {
            _gisLayerService = gisLayerService;
        }

        #endregion Constructors

        #region IFeatureLayerProvider

        /// <summary>
        /// Gets the feature layers.
        /// </summary>
        public IEnumerable<IFeatureLayer> FeatureLayers => _gisLayerService.GisLayers.OfType<IFeatureLayer>();

        #endregion IFeatureLayerProvider
    }
}
