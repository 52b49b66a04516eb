/*
 * Exposes an IFillStyle's solid fill colour for editing and a frozen SolidColorBrush of it for
 * display, built lazily and rebuilt after each colour change.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows.Media;

    using Caliburn.Micro;

    #endregion

    class FillStyleViewModel : Screen
    {
        readonly IFillStyle _fillStyle;
        /// <summary>
        /// Replaced, not mutated, whenever SolidFill is set, so the next FillBrush read builds a
        /// brush from the new colour.
        /// </summary>
        Lazy<SolidColorBrush> _lazyFillBrush;

        public FillStyleViewModel(IFillStyle fillStyle)
        {
            DisplayName = LocalizedResources.Strings.FillStyle;
            _fillStyle = fillStyle;

            _lazyFillBrush = new Lazy<SolidColorBrush>(CreateFillBrush);
        }

        [Category("Fill")]
        [DisplayName("Color")]
        public Color SolidFill
        {
            get { return _fillStyle.SolidFill; }
            set
            {
                _fillStyle.SolidFill = value;
                _lazyFillBrush = new Lazy<SolidColorBrush>(CreateFillBrush);
            }
        }

        SolidColorBrush CreateFillBrush()
        {
            var brush = new SolidColorBrush(SolidFill);
            // A frozen brush cannot be modified, which is why each colour change creates a new
            // brush instead of updating this one.
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// No change notification is raised when the colour changes, so a binding must read this
        /// again to see the new brush.
        /// </summary>
        public SolidColorBrush FillBrush
        {
            get { return _lazyFillBrush.Value; }
        }
    }
}
