/*
 * A view model over an ISymbolStyle whose properties read and write the style directly. Category
 * and DisplayName attributes group the properties under "Symbol" for a property grid. FillBrush
 * exposes the fill colour as a frozen brush, built lazily and rebuilt after each colour change.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows.Media;

    using Caliburn.Micro;

    #endregion

    /// <summary>
    /// Edits the point symbol of a render style: its fill colour and its size.
    /// </summary>
    class SymbolStyleViewModel : Screen
    {
        readonly ISymbolStyle _symbolStyle;
        /// <summary>
        /// This is replaced, not reset, whenever SymbolFill is set, so the next FillBrush read
        /// builds a brush from the new colour.
        /// </summary>
        Lazy<SolidColorBrush> _lazyFillBrush;

        public SymbolStyleViewModel(ISymbolStyle symbolStyle)
        {
            DisplayName = LocalizedResources.Strings.SymbolStyle;
            _symbolStyle = symbolStyle;

            // The brush is created on the first FillBrush read, not here.
            _lazyFillBrush = new Lazy<SolidColorBrush>(CreateFillBrush);
        }

        [Category("Symbol")]
        [DisplayName("Color")]
        public Color SymbolFill
        {
            get { return _symbolStyle.SymbolFill; }
            set
            {
                _symbolStyle.SymbolFill = value;
                // The old brush is dropped rather than edited because it is frozen and cannot
                // change.
                _lazyFillBrush = new Lazy<SolidColorBrush>(CreateFillBrush);
            }
        }

        SolidColorBrush CreateFillBrush()
        {
            var brush = new SolidColorBrush(SymbolFill);
            // Freezing makes the brush read-only and usable from threads other than the one that
            // created it.
            brush.Freeze();
            return brush;
        }

        public SolidColorBrush FillBrush
        {
            get { return _lazyFillBrush.Value; }
        }

        [Category("Symbol")]
        [DisplayName("Size")]
        public double SymbolSize
        {
            get { return _symbolStyle.SymbolSize; }
            // The value is stored straight on the style with no range check.
            set { _symbolStyle.SymbolSize = value; }
        }

        [Category("Symbol")]
        [DisplayName("Size unit")]
        public DisplayUnit SymbolSizeUnit
        {
            get { return _symbolStyle.SymbolSizeUnit; }
            set { _symbolStyle.SymbolSizeUnit = value; }
        }
    }
}
