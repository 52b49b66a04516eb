/*
 * Exposes a TextPlacement's X and Y displacement and its horizontal and vertical alignment for
 * property-grid editing. Each property reads and writes the model directly, with no validation or
 * change notification, so edits take effect on the model immediately.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.ComponentModel;

    using Caliburn.Micro;

    #endregion

    class TextPlacementViewModel : Screen
    {
        readonly TextPlacement _textPlacement;

        public TextPlacementViewModel(TextPlacement textPlacement)
        {
            DisplayName = LocalizedResources.Strings.TextPlacement;
            _textPlacement = textPlacement;
        }

        /// <summary>
        /// Category and DisplayName group and label the entry in a property grid. No range is
        /// enforced: any double, negative included, is stored.
        /// </summary>
        [Category("Text Placement")]
        [DisplayName("Displacement X")]
        public double DisplacementX
        {
            get { return _textPlacement.DisplacementX; }
            set { _textPlacement.DisplacementX = value; }
        }

        /// <summary>
        /// Same as DisplacementX: stored unchanged, with no bounds.
        /// </summary>
        [Category("Text Placement")]
        [DisplayName("Displacement Y")]
        public double DisplacementY
        {
            get { return _textPlacement.DisplacementY; }
            set { _textPlacement.DisplacementY = value; }
        }

        /// <summary>
        /// The alignment enums pass through unchanged in both directions.
        /// </summary>
        [Category("Text Placement")]
        [DisplayName("Horizontal Alignment")]
        public HorzAlignment HorizontalAlignment
        {
            get { return _textPlacement.HorizontalAlignment; }
            set { _textPlacement.HorizontalAlignment = value; }
        }

        [Category("Text Placement")]
        [DisplayName("Vertical Alignment")]
        public VertAlignment VerticalAlignment
        {
            get { return _textPlacement.VerticalAlignment; }
            set { _textPlacement.VerticalAlignment = value; }
        }
    }
}
