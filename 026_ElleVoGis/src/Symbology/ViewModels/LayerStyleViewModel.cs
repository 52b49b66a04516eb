/*
 * Base view model for editing a LayerStyle. It keeps the model in a protected field for subclasses
 * and builds vector and label child view models from its VectorStyle and LabelStyle at
 * construction.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    using Caliburn.Micro;
    using ElleVo.Gis;

    class LayerStyleViewModel : Screen
    {
        /// <summary>
        /// Subclasses such as ExpressionLayerStyleViewModel cast this field to their own style
        /// type.
        /// </summary>
        protected readonly LayerStyle layerStyle;

        public LayerStyleViewModel(LayerStyle layerStyle)
        {
            DisplayName = LocalizedResources.Strings.LayerStyleConfig;
            this.layerStyle = layerStyle;

            VectorStyleViewModel = new VectorStyleViewModel(layerStyle.VectorStyle);
            LabelStyleViewModel = new LabelStyleViewModel(layerStyle.LabelStyle);
        }

        public VectorStyleViewModel VectorStyleViewModel { get; set; }
        public LabelStyleViewModel LabelStyleViewModel { get; set; }
    }
}
