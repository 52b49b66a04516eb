/*
 * Abstract Caliburn.Micro screen base for scatter plots that keeps the attached view, the default
 * styling and the toolbar state. Recalculating the plot and accepting or rejecting a point are
 * left to derived classes. SetView stores the view and then calls Update at once, so a derived
 * Update sees the new view.
 */
using System.Windows;
using System.Windows.Media;
using Caliburn.Micro;
using ElleVo.Common.Interfaces;

namespace ElleVo.Common.Charts.ViewModels
{
    public abstract class ScatterPlotViewModel : Screen, IEditPositionFix
    {
        // Defaults
        private static double DefaultFontSize = 16;
        private static readonly SolidColorBrush DefaultForeground = Brushes.LightGray;

        /// <summary>
        /// NaN in both coordinates, used as the value for a point with no valid position.
        /// </summary>
        public static readonly Point InvalidPoint = new Point(double.NaN, double.NaN);

        protected ScatterPlotView view;
        private SolidColorBrush foregroundBrush;
        private double fontSize;
        private bool toolBarVisibility;

        protected ScatterPlotViewModel()
        {
            // The defaults are set through the properties, so they also raise change
            // notifications.
            ForegroundBrush = DefaultForeground;
            FontSize = DefaultFontSize;
        }

        public void SetView(ScatterPlotView view)
        {
            this.view = view;
            Update();
        }

        public SolidColorBrush ForegroundBrush
        {
            get { return foregroundBrush; }
            set
            {
                foregroundBrush = value;
                NotifyOfPropertyChange("ForegroundBrush");
            }
        }

        public double FontSize
        {
            get { return fontSize; }
            set
            {
                fontSize = value;
                NotifyOfPropertyChange("FontSize");
            }
        }

        /// <summary>
        /// Starts false, so the toolbar flag stays off until a caller sets it.
        /// </summary>
        public bool ToolBarVisibility
        {
            get { return toolBarVisibility; }
            set { toolBarVisibility = value; NotifyOfPropertyChange("ToolBarVisibility"); }
        }

        /// <summary>
        /// Recalculate positions on the graph based on the Source model. 
        /// </summary>
        public abstract void Update();

        public abstract void RejectPosition(Point item);

        public abstract void AcceptPosition(Point item);


    }
}
