/*
 * Exposes a TextStyle's colour, font size, style, family, weight, stretch and rotation for
 * property-grid editing. Each setter writes straight into the model. Only font size is
 * constrained, both by a Range annotation and by Clamp in its setter, and none of the properties
 * raises change notification.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.ComponentModel;
    using System.ComponentModel.DataAnnotations;
    using System.Windows;
    using System.Windows.Media;

    using ElleVo.Common.Converters;
    using ElleVo.Common.Helpers;

    using Caliburn.Micro;

    #endregion

    class TextStyleViewModel : Screen
    {
        /// <summary>
        /// Shared by the Range attribute and the setter. The attribute's message spells out 4 and
        /// 200 itself, so changing these values means editing that text too.
        /// </summary>
        const int MaxFontSize = 200;
        const int MinFontSize = 4;
        readonly TextStyle _textStyle;

        public TextStyleViewModel(TextStyle textStyle)
        {
            DisplayName = LocalizedResources.Strings.TextStyle;
            _textStyle = textStyle;
        }

        [Category("Text Style")]
        [DisplayName("Color")]
        public Color Color
        {
            get { return _textStyle.Foreground; }
            set { _textStyle.Foreground = value; }
        }

        [Category("Text Style")]
        [DisplayName("Font Size")]
        [Range(MinFontSize, MaxFontSize, ErrorMessage = "Font Size must be between 4 and 200")]
        public double FontSize
        {
            get { return _textStyle.FontSize; }
            set { _textStyle.FontSize = value.Clamp(MinFontSize, MaxFontSize); }
        }

        [Category("Text Style")]
        [DisplayName("Font Style")]
        public FontStyle FontStyle
        {
            get { return _textStyle.FontStyle; }
            set { _textStyle.FontStyle = value; }
        }

        [Category("Text Style")]
        [DisplayName("Font Family")]
        public FontFamily FontFamily
        {
            get { return _textStyle.FontFamily; }
            set { _textStyle.FontFamily = value; }
        }

        [Category("Text Style")]
        [DisplayName("Font Weight")]
        public FontWeight FontWeight
        {
            get { return _textStyle.FontWeight; }
            set { _textStyle.FontWeight = value; }
        }

        [Category("Text Style")]
        [DisplayName("Font Stretch")]
        public FontStretch FontStretch
        {
            get { return _textStyle.FontStretch; }
            set { _textStyle.FontStretch = value; }
        }

        /// <summary>
        /// Not bounded; any double is stored unchanged.
        /// </summary>
        [Category("Text Style")]
        [DisplayName("Rotation")]
        public double Rotation
        {
            get { return _textStyle.Rotation; }
            set { _textStyle.Rotation = value; }
        }
    }
}
