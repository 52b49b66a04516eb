/*
 * Holds the display settings for one chart series: data source and member paths, axis titles,
 * ranges and orientation, line, marker and trend line styling, text styling, and callbacks for
 * clicks and region decisions. Most setters call NotifyOfPropertyChange only when the new value
 * differs from the stored one. They use reference identity for Source, the brushes and the marker
 * template, and value comparison for everything else. The constructor sets the defaults and leaves
 * the axis limits unset as NaN. ToolTip, the callbacks and Region raise no notification at all.
 */
#region Usings

using System;
using System.Collections;
using System.Windows;
using System.Windows.Media;
using ElleVo.Common.Charts.Behaviors;
using ElleVo.Common.ViewModel;

#endregion

namespace ElleVo.Common.Charts.ViewModels
{
    public class SeriesViewModel : BindableObject
    {
        #region Private members

        /// <summary>
        /// Enum fields start at their zero value; markerType is the only one the constructor sets
        /// explicitly.
        /// </summary>
        private SeriesType seriesType;

        private MarkerType markerType;

        private IEnumerable source;
        private Visibility seriesVisibility;
        private string xPath;
        private string yPath;
        private string seriesTitle;
        private string xAxisTitle;
        private double xMinimumValue;
        private double xMaximumValue;
        private double xInterval;
        private bool invertXAxis;
        private bool xAxisIsTime;
        private string yAxisTitle;
        private double yMinimumValue;
        private double yMaximumValue;
        private double yInterval;
        private bool invertYAxis;
        /// <summary>
        /// The brush fields start as null; nothing here supplies a default line, marker or trend
        /// line brush.
        /// </summary>
        private Brush brush;
        private double thickness;
        private Brush markerBrush;
        private Brush markerOutline;
        private DataTemplate markerTemplate;
        private string radiusMemberPath;
        private string labelMemberPath;
        /// <summary>
        /// Never set in the constructor, so Opacity is 0.0 until it is assigned.
        /// </summary>
        private double opacity;
        private Brush foreground;
        private double fontSize;
        private FontWeight fontWeight;
        /// <summary>
        /// The trend line settings keep their type defaults: 0 for thickness, period and z-index,
        /// and null for the brush.
        /// </summary>
        private TrendLineTypeCommon trendLineType;
        private Brush trendLineBrush;
        private double trendLineThickness;
        private int trendLinePeriod;
        private int trendLineZIndex;

        #endregion

        #region Construction

        /// <summary>
        /// Visibility, the axis limits, the marker type and the thickness are written straight to
        /// fields and raise nothing. Foreground, FontSize and FontWeight go through their setters,
        /// so they call NotifyOfPropertyChange during construction.
        /// </summary>
        public SeriesViewModel()
        {
            seriesVisibility = Visibility.Visible;
            // NaN marks an axis limit or interval as not set. The setters compare with !=, and
            // because NaN != NaN is true, assigning NaN again always notifies.
            xMinimumValue = double.NaN;
            xMaximumValue = double.NaN;
            xInterval = double.NaN;
            yMinimumValue = double.NaN;
            yMaximumValue = double.NaN;
            yInterval = double.NaN;
            markerType = ViewModels.MarkerType.None;
            thickness = 1;
            // Brushes.LightGray is a shared frozen WPF brush, so the default Foreground cannot be
            // changed in place; assign a new brush instead.
            Foreground = Brushes.LightGray;
            FontSize = 12;
            FontWeight = FontWeights.Bold;
        }

        #endregion

        #region Properties

        public SeriesType SeriesType
        {
            get => seriesType;
            set
            {
                if (seriesType != value)
                {
                    seriesType = value;
                    NotifyOfPropertyChange(nameof(SeriesType));
                }
            }
        }

        public MarkerType MarkerType
        {
            get => markerType;
            set
            {
                if (markerType != value)
                {
                    markerType = value;
                    NotifyOfPropertyChange(nameof(MarkerType));
                }
            }
        }

        public IEnumerable Source
        {
            get => source;
            set
            {
                // ReferenceEquals means only a different instance notifies. Adding items to or
                // removing items from the current collection never passes through this setter.
                if (!ReferenceEquals(source, value))
                {
                    source = value;
                    NotifyOfPropertyChange(nameof(Source));
                }
            }
        }

        public Visibility SeriesVisibility
        {
            get => seriesVisibility;
            set
            {
                if (seriesVisibility != value)
                {
                    seriesVisibility = value;
                    NotifyOfPropertyChange(nameof(SeriesVisibility));
                }
            }
        }

        public string XPath
        {
            get => xPath;
            set
            {
                // The string != operator compares content, so assigning an equal string held in
                // another instance does not notify.
                if (xPath != value)
                {
                    xPath = value;
                    NotifyOfPropertyChange(nameof(XPath));
                }
            }
        }

        public string YPath
        {
            get => yPath;
            set
            {
                if (yPath != value)
                {
                    yPath = value;
                    NotifyOfPropertyChange(nameof(YPath));
                }
            }
        }
 
        public string RadiusMemberPath
        {
            get => radiusMemberPath;
            set
            {
                if (radiusMemberPath != value)
                {
                    radiusMemberPath = value;
                    NotifyOfPropertyChange(nameof(RadiusMemberPath));
                }
            }
        }

        public string LabelMemberPath
        {
            get => labelMemberPath;
            set
            {
                if (labelMemberPath != value)
                {
                    labelMemberPath = value;
                    NotifyOfPropertyChange(nameof(LabelMemberPath));
                }
            }
        }

        public bool XAxisIsTime
        {
            get => xAxisIsTime;
            set
            {
                if (xAxisIsTime != value)
                {
                    xAxisIsTime = value;
                    NotifyOfPropertyChange(nameof(XAxisIsTime));
                }
            }
        }

        public bool InvertXAxis
        {
            get => invertXAxis;
            set
            {
                if (invertXAxis != value)
                {
                    invertXAxis = value;
                    NotifyOfPropertyChange(nameof(InvertXAxis));
                }
            }
        }

        public double Opacity
        {
            get => opacity;
            set
            {
                // There is no equality check here. This setter, and those of Foreground, FontSize
                // and FontWeight, call NotifyOfPropertyChange on every assignment, including ones
                // that change nothing.
                opacity = value;
                NotifyOfPropertyChange(nameof(Opacity));
            }
        }

        public Brush Foreground
        {
            get => foreground;
            set
            {
                foreground = value;
                NotifyOfPropertyChange(nameof(Foreground));
            }
        }

        public double FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                NotifyOfPropertyChange(nameof(FontSize));
            }
        }

        public FontWeight FontWeight
        {
            get { return fontWeight; }
            set
            {
                fontWeight = value;
                NotifyOfPropertyChange(nameof(FontWeight));
            }
        }

        public string SeriesTitle
        {
            get => seriesTitle;
            set
            {
                if (seriesTitle != value)
                {
                    seriesTitle = value;
                    NotifyOfPropertyChange(nameof(SeriesTitle));
                }
            }
        }

        public string YAxisTitle
        {
            get => yAxisTitle;
            set
            {
                if (yAxisTitle != value)
                {
                    yAxisTitle = value;
                    NotifyOfPropertyChange(nameof(YAxisTitle));
                }
            }
        }

        public double YMinimumValue
        {
            get => yMinimumValue;
            set
            {
                // Minimum, maximum and interval are stored without any check against each other,
                // so a minimum above the maximum is kept as given.
                if (yMinimumValue != value)
                {
                    yMinimumValue = value;
                    NotifyOfPropertyChange(nameof(YMinimumValue));
                }
            }
        }

        public double YMaximumValue
        {
            get => yMaximumValue;
            set
            {
                if (yMaximumValue != value)
                {
                    yMaximumValue = value;
                    NotifyOfPropertyChange(nameof(YMaximumValue));
                }
            }
        }

        public double YInterval
        {
            get => yInterval;
            set
            {
                if (yInterval != value)
                {
                    yInterval = value;
                    NotifyOfPropertyChange(nameof(YInterval));
                }
            }
        }

        public string XAxisTitle
        {
            get => xAxisTitle;
            set
            {
                if (xAxisTitle != value)
                {
                    xAxisTitle = value;
                    NotifyOfPropertyChange(nameof(XAxisTitle));
                }
            }
        }

        public double XMinimumValue
        {
            get => xMinimumValue;
            set
            {
                if (xMinimumValue != value)
                {
                    xMinimumValue = value;
                    NotifyOfPropertyChange(nameof(XMinimumValue));
                }
            }
        }

        public double XMaximumValue
        {
            get => xMaximumValue;
            set
            {
                if (xMaximumValue != value)
                {
                    xMaximumValue = value;
                    NotifyOfPropertyChange(nameof(XMaximumValue));
                }
            }
        }

        public double XInterval
        {
            get => xInterval;
            set
            {
                if (xInterval != value)
                {
                    xInterval = value;
                    NotifyOfPropertyChange(nameof(XInterval));
                }
            }
        }

        public bool InvertYAxis
        {
            get => invertYAxis;
            set
            {
                if (invertYAxis != value)
                {
                    invertYAxis = value;
                    NotifyOfPropertyChange(nameof(InvertYAxis));
                }
            }
        }

        public Brush Brush
        {
            get => brush;
            set
            {
                // A new brush instance notifies even if it has the same colour. Changes made
                // inside the brush already held never pass through this setter.
                if (!ReferenceEquals(brush, value))
                {
                    brush = value;
                    NotifyOfPropertyChange(nameof(Brush));
                }
            }
        }

        public double Thickness
        {
            get => thickness;
            set
            {
                if (thickness != value)
                {
                    thickness = value;
                    NotifyOfPropertyChange(nameof(Thickness));
                }
            }
        }

        public Brush MarkerBrush
        {
            get => markerBrush;
            set
            {
                if (!ReferenceEquals(markerBrush, value))
                {
                    markerBrush = value;
                    NotifyOfPropertyChange(nameof(MarkerBrush));
                }
            }
        }

        /// <summary>
        /// Gets or sets the outline brush
        /// </summary>
        public Brush MarkerOutline
        {
            get { return markerOutline; }
            set
            {
                if (!ReferenceEquals(markerOutline, value))
                {
                    markerOutline = value;
                    NotifyOfPropertyChange(nameof(MarkerOutline));
                }
            }
        }

        public DataTemplate MarkerTemplate
        {
            get { return markerTemplate; }
            set
            {
                if (!ReferenceEquals(markerTemplate, value))
                {
                    markerTemplate = value;
                    NotifyOfPropertyChange(nameof(MarkerTemplate));
                }
            }
        }

        public TrendLineTypeCommon TrendLineType
        {
            get { return trendLineType; }
            set
            {
                if (trendLineType != value)
                {
                    trendLineType = value;
                    NotifyOfPropertyChange(nameof(TrendLineType));
                }
            }
        }

        public Brush TrendLineBrush
        {
            get { return trendLineBrush; }
            set
            {
                if (!ReferenceEquals(trendLineBrush, value))
                {
                    trendLineBrush = value;
                    NotifyOfPropertyChange(nameof(TrendLineBrush));
                }
            }
        }

        public double TrendLineThickness
        {
            get { return trendLineThickness; }
            set
            {
                if (trendLineThickness != value)
                {
                    trendLineThickness = value;
                    NotifyOfPropertyChange(nameof(TrendLineThickness));
                }
            }
        }

        /// <summary>
        /// Gets or sets trend line period. If 0, then all available data is used
        /// </summary>
        public int TrendLinePeriod
        {
            get { return trendLinePeriod; }
            set
            {
                if(value != trendLinePeriod)
                {
                    trendLinePeriod = value;
                    NotifyOfPropertyChange(nameof(TrendLinePeriod));
                }
            }
        }

        /// <summary>
        /// Gets or sets trend line series z index. It's used to defining order of the series
        /// </summary>
        public int TrendLineZIndex
        {
            get { return trendLineZIndex; }
            set
            {
                if(value != trendLineZIndex)
                {
                    trendLineZIndex = value;
                    NotifyOfPropertyChange(nameof(TrendLineZIndex));
                }
            }
        }

        #region ToolTip

        /// <summary>
        /// Plain auto-property with no notification, so a binding does not see a later
        /// reassignment.
        /// </summary>
        public UIElement ToolTip { get; set; }
 
        #endregion

        #endregion

        /// <summary>
        /// Gets or sets a delegate for when a series member has been clicked on.
        /// </summary>
        /// <example>
        /// SeriesViewModel.OnClick = point =>
        /// {
        ///     if(MessageBox.Show("Ignore point " + point) == MessageBoxResult.Ok)
        ///     {
        ///          // Ignore point
        ///     }
        /// }
        /// </example>
        public Action<object> OnClick { get; set; }

        /// <summary>
        /// The region callbacks, like OnClick, are only stored here; nothing in this class calls
        /// them.
        /// </summary>
        public Action<Region> OnRejectRegion { get; set; }

        public Action<Region> OnAcceptRegion { get; set; }

        /// <summary>
        /// Does nothing in this class; it is virtual so a subclass can add its own teardown.
        /// </summary>
        public virtual void Cleanup()
        {
            
        }
    }

    /// <summary>
    /// A plain bounds record of the type passed to OnRejectRegion and OnAcceptRegion. Nothing
    /// orders the values, so MinX may exceed MaxX.
    /// </summary>
    public class Region
    {
        public double MinX { get; set; }
        public double MaxX { get; set; }
        public double MinY { get; set; }
        public double MaxY { get; set; }
    }
}
