/*
 * Exposes an ILineStyle's colour, thickness and unit, dash, cap and join for property-grid
 * editing, passing each value through to the model. It also offers a lazily built, frozen brush of
 * the line colour for display.
 */
namespace ElleVo.Gis.Symbology.ViewModels
{
    #region Using Directives

    using System;
    using System.ComponentModel;
    using System.Windows.Media;

    using ElleVo.Common.Helpers;
    using ElleVo.Gis.Core;

    using Caliburn.Micro;

    #endregion

    class LineStyleViewModel : Screen
    {
        /// <summary>
        /// Bounds for the thickness setter; zero is within range.
        /// </summary>
        const int MinThickness = 0;
        const int MaxThickness = 25;
        readonly ILineStyle _lineStyle;
        /// <summary>
        /// Replaced whenever Color is set, so the next LineBrush read builds a frozen brush from
        /// the new colour.
        /// </summary>
        Lazy<SolidColorBrush> _lazyLineBrush;

        public LineStyleViewModel(ILineStyle lineStyle)
        {
            DisplayName = LocalizedResources.Strings.LineStyle;
            _lineStyle = lineStyle;

            _lazyLineBrush = new Lazy<SolidColorBrush>(CreateLineBrush);
        }

        [Category("Line")]
        public Color Color
        {
            get { return _lineStyle.LineColor; }
            set
            {
                _lineStyle.LineColor = value;
                _lazyLineBrush = new Lazy<SolidColorBrush>(CreateLineBrush);
            }
        }

        SolidColorBrush CreateLineBrush()
        {
            var brush = new SolidColorBrush(Color);
            brush.Freeze();
            return brush;
        }

        /// <summary>
        /// ExpressionLayerStyleViewModel reads this for its line preview; no notification is raised
        /// when it changes.
        /// </summary>
        public SolidColorBrush LineBrush
        {
            get { return _lazyLineBrush.Value; }
        }

        [Category("Line")]
        public double Thickness
        {
            get { return _lineStyle.LineThickness; }
            set
            {
                // The value goes through Clamp with the 0 and 25 bounds before it is stored, and
                // the getter returns what the model holds, not the raw input.
                _lineStyle.LineThickness = value.Clamp(MinThickness, MaxThickness);
            }
        }

        [Category("Line")]
        public DisplayUnit ThicknessUnit
        {
            get { return _lineStyle.LineThicknessUnit; }
            set { _lineStyle.LineThicknessUnit = value; }
        }

        [Category("Line")]
        public DashStyleOption DashStyle
        {
            get { return _lineStyle.LineDashStyle; }
            set { _lineStyle.LineDashStyle = value; }
        }

        [Category("Line")]
        public PenLineCap LineCap
        {
            get { return _lineStyle.LineCap; }
            set { _lineStyle.LineCap = value; }
        }

        [Category("Line")]
        public PenLineJoin LineJoin
        {
            get { return _lineStyle.LineJoin; }
            set { _lineStyle.LineJoin = value; }
        }
    }
}
