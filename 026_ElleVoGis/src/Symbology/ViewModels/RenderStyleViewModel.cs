/*
 * Groups line, symbol and fill editing for one RenderStyle. The same RenderStyle instance is
 * passed to all three child view models, so edits made in any of them land on one object.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using Caliburn.Micro;

    #endregion

    class RenderStyleViewModel : Screen
    {
        readonly RenderStyle _renderStyle;

        public RenderStyleViewModel(RenderStyle renderStyle)
        {
            DisplayName = LocalizedResources.Strings.RenderStyle;
            _renderStyle = renderStyle;

            LineStyleViewModel = new LineStyleViewModel(renderStyle);
            SymbolStyleViewModel = new SymbolStyleViewModel(renderStyle);
            FillStyleViewModel = new FillStyleViewModel(renderStyle);
        }

        public LineStyleViewModel LineStyleViewModel { get; private set; }

        public SymbolStyleViewModel SymbolStyleViewModel { get; private set; }

        public FillStyleViewModel FillStyleViewModel { get; private set; }

        /// <summary>
        /// The three Show flags are constant true, so every section is shown for any geometry; the
        /// geometry-based choice is made in ExpressionLayerStylesViewModel.
        /// </summary>
        public bool ShowLineStyle
        {
            get { return true; }
        }

        public bool ShowFillStyle
        {
            get { return true; }
        }

        public bool ShowSymbolStyle
        {
            get { return true; }
        }
    }
}
