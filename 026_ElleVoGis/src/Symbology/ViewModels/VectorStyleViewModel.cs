/*
 * Wraps a VectorStyle for property-grid editing. The minimum and maximum visible scale and the
 * enabled flag pass through to the model, and a RenderStyleViewModel for its render style is built
 * once in the constructor. ExpressionLayerStyleViewModel reaches the line, fill and symbol brushes
 * through that child.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;

    using Caliburn.Micro;

    #endregion

    class VectorStyleViewModel : Screen
    {
        readonly VectorStyle _vectorStyle;

        public VectorStyleViewModel(VectorStyle vectorStyle)
        {
            DisplayName = LocalizedResources.Strings.VectorStyle;
            _vectorStyle = vectorStyle;

            RenderStyleViewModel = new RenderStyleViewModel(vectorStyle.RenderStyle);
        }

        /// <summary>
        /// Built once from the style's RenderStyle; the private setter keeps it fixed for this
        /// instance.
        /// </summary>
        public RenderStyleViewModel RenderStyleViewModel { get; private set; }

        /// <summary>
        /// ScaleValidator flags values below zero and lets zero pass; the setter stores whatever it
        /// is given.
        /// </summary>
        [Category("Visiblity")]
        [DisplayName("Minimum Scale")]
        [CustomValidation(typeof(ScaleValidator), "IsScaleValid")]
        public double MinVisible
        {
            get { return _vectorStyle.MinVisible; }
            set { _vectorStyle.MinVisible = value; }
        }

        /// <summary>
        /// Checked on its own like MinVisible; nothing here requires it to be at least the minimum.
        /// </summary>
        [Category("Visiblity")]
        [DisplayName("Maximum Scale")]
        [CustomValidation(typeof(ScaleValidator), "IsScaleValid")]
        public double MaxVisible
        {
            get
            {
                return _vectorStyle.MaxVisible;
            }
            set
            {
                _vectorStyle.MaxVisible = value;
            }
        }

        [Category("Visiblity")]
        [DisplayName("Enabled")]
        public bool Enabled
        {
            get { return _vectorStyle.Enabled; }
            set { _vectorStyle.Enabled = value; }
        }
    }
}
