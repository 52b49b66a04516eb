/*
 * Edits a theme's opacity and its rectangular opacity mask. At construction the mask Rect is split
 * into a top-left projected point plus width and height lengths, held as local state. Setting any
 * of the three rebuilds the whole Rect from all of them and writes it back to the theme. Opacity
 * and the apply flag pass straight through.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System.Windows;

    using ElleVo.Common;
    using ElleVo.Common.Coordinates;
    using ElleVo.Common.Converters;
    using ElleVo.Common.Extensions;
    using ElleVo.Common.Helpers;
    using ElleVo.Common.Units;
    using ElleVo.Geodetics;
    using ElleVo.Gis.Core;

    using Caliburn.Micro;

    #endregion

    class OpacityMaskViewModel : Screen
    {
        readonly Theme _theme;
        /// <summary>
        /// The edited copy of the mask; the theme's Rect is read only in the constructor and
        /// afterwards overwritten from these fields.
        /// </summary>
        Projected2D _topLeft;
        Length _width;
        Length _height;

        public OpacityMaskViewModel(Theme theme)
        {
            DisplayName = "Opacity";
            _theme = theme;
            // The constructor assigns fields directly, so the theme's mask is not rewritten during
            // construction.
            _topLeft = ProjectedFromRectTopLeft();
            _width = Length.FromProjected2D(_theme.OpacityMask.Width);
            _height = Length.FromProjected2D(_theme.OpacityMask.Height);
        }

        public double Opacity
        {
            get { return _theme.Opacity; }
            set { _theme.Opacity = value; }
        }

        public bool ApplyOpacityMask
        {
            get { return _theme.ApplyOpacityMask; }
            set { _theme.ApplyOpacityMask = value; }
        }

        public Projected2D TopLeft
        {
            get { return _topLeft; }
            set
            {
                _topLeft = value;
                _theme.OpacityMask = RectFromValues();
            }
        }

        public Length Width
        {
            get { return _width; }
            set
            {
                _width = value;
                _theme.OpacityMask = RectFromValues();
            }
        }

        public Length Height
        {
            get { return _height; }
            set
            {
                _height = value;
                _theme.OpacityMask = RectFromValues();
            }
        }

        Projected2D ProjectedFromRectTopLeft()
        {
            // The Rect's Left becomes the easting and its Top the northing, used as is, and the
            // point is tagged with the working CRS code from Geodesy.
            var topLeft = new Projected2D(Length.FromProjected2D(_theme.OpacityMask.Left), Length.FromProjected2D(_theme.OpacityMask.Top))
            {
                CrsCode = Geodesy.Instance.Working.CrsCode
            };

            return topLeft;
        }

        /// <summary>
        /// Each part is reduced to a raw projected value. If any of the four fails IsValid, the
        /// whole mask becomes Rect.Empty, while the local fields keep their values. WPF's Rect
        /// constructor throws for a negative width or height.
        /// </summary>
        Rect RectFromValues()
        {
            var left = TopLeft.Easting.Projected2DValue;
            var top = TopLeft.Northing.Projected2DValue;
            var width = Width.Projected2DValue;
            var height = Height.Projected2DValue;

            if (left.IsValid() && top.IsValid() && width.IsValid() && height.IsValid())
                return new Rect(left, top, width, height);

            return Rect.Empty;
        }
    }
}
