using System.Collections.Generic;


namespace ElleVo.Gis.Layers
{
    /// <summary>
    /// Provides a list of feature layers.
    /// </summary>
    public interface IFeatureLayerProvider
    {
        /// <summary>
        /// Exposed as IEnumerable, so this interface offers no way to add or remove layers.
        /// </summary>
        IEnumerable<IFeatureLayer> FeatureLayers { get; }
    }
}
