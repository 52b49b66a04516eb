/*
 * Highlights the tracking item nearest the pointer vertically on a chart series, then fades it out
 * after the mouse leaves. Mouse moves over the chart call SelectClosest, which measures each
 * item's marker centre through FindMarker and GetTop and gives full opacity to the closest one.
 * The `closest` field is shared between that path and the fade path. Leaving the control starts a
 * 100 ms timer whose ticks are marshalled to the UI dispatcher, and SetOpacity lowers `closest`'s
 * opacity on each tick until it reaches zero. A later mouse move stops the fade.
 */
namespace ElleVo.Common.Charts
{
    using Infragistics.Controls.Charts;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Linq;
    using System.Timers;

    /// <summary>
    /// Interaction logic for CurrentProfileChart2D.xaml
    /// </summary>
    public partial class CurrentProfileChart2D : UserControl
    {
        /// <summary>
        /// Fires every 100 ms once started by OnMouseLeave and drives the fade; its Elapsed handler
        /// runs off the UI thread.
        /// </summary>
        Timer timer;
        /// <summary>
        /// The currently highlighted item, written by SelectClosest and faded by SetOpacity.
        /// </summary>
        TrackingGrid closest;

        public CurrentProfileChart2D()
        {
            this.InitializeComponent();

            timer = new Timer(100);
            timer.Elapsed += OnTimedEvent;
        }

        // Note that VisualDescendants does not return the top-level item.
        static IEnumerable<DependencyObject> VisualDescendants(DependencyObject obj)
        {
            // Depth-first, pre-order walk: each child is yielded before its own descendants.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                yield return child;

                foreach (DependencyObject descendant in VisualDescendants(child))
                    yield return descendant;
            }
        }
        public FrameworkElement Chart => this.chart;

        public void SelectClosest(Series series, Point point)
        {
            var minDistance = double.PositiveInfinity;
            // Hides the previous highlight before searching again.
            if (closest != null) closest.Opacity = 0;

            closest = null;
            FrameworkElement closestTag = null;
            FrameworkElement hman = null;
            foreach (var item in TrackingGrid.Items().Where(i => i.Series == series))
            {
                var y = GetTop(series, item.Item);
                var distance = Math.Abs(point.Y - y);
                var tag = item.VisibilityItem;
                // Every visible tag is hidden during the scan, and the last one is remembered in
                // `hman` so it can be restored if no item is chosen.
                if (tag != null && tag.Visibility == Visibility.Visible)
                {
                    hman = tag;
                    tag.Visibility = Visibility.Hidden;
                }
                // A NaN distance from GetTop (missing, collapsed or untranslated marker) fails
                // this comparison, so such items are never chosen.
                if (distance < minDistance)
                {
                    minDistance = distance;
                    if (closest != null) closest.Opacity = 0;
                    closest = item.Item;
                    closest.Opacity = 1;
                    closestTag = tag;
                }
            }
            if (closest != null)
            {
                if (closestTag != null) closestTag.Visibility = Visibility.Visible;
            }
            else
            {
                // No item had a measurable position, so the last tag hidden during the scan is
                // shown again.
                if (hman != null) hman.Visibility = Visibility.Visible;
            }
        }

        static Marker FindMarker(FrameworkElement item)
        {
            // Climbs visual parents from the item itself and returns null if no Marker is found
            // above it.
            while (item != null)
            {
                if (item is Marker) return item as Marker;
                item = VisualTreeHelper.GetParent(item) as FrameworkElement;
            }
            return null;
        }

        static double GetLeft(Series series, FrameworkElement item)
        {
            var marker = FindMarker(item);
            if (marker == null) return double.NaN;
            if (marker.Visibility == Visibility.Collapsed) return double.NaN;
            var transform = marker.RenderTransform as TranslateTransform;
            if (transform == null) return double.NaN;
            return transform.X + marker.ActualWidth / 2;
        }

        static double GetTop(Series series, FrameworkElement item)
        {
            var marker = FindMarker(item);
            if (marker == null) return double.NaN;
            if (marker.Visibility == Visibility.Collapsed) return double.NaN;
            var transform = marker.RenderTransform as TranslateTransform;
            if (transform == null) return double.NaN;
            // Marker centre in series coordinates; for example, translate Y 40 and height 10 give
            // 45.
            return transform.Y + marker.ActualHeight / 2;
        }

        private void OnSeriesCursorMouseMove(object sender, MouseEventArgs e)
        {
            var chart = sender as XamDataChart;
            if (chart == null) return;
            // Tracking is tied to the chart's second series, and the pointer position is taken
            // relative to it.
            var series = chart.Series[1];
            var position = e.GetPosition(series);
            // Only positions inside the series' rendered area update the selection.
            if (position.X >= 0 && position.X < series.ActualWidth &&
                position.Y >= 0 && position.Y < series.ActualHeight)
            {
                SelectClosest(series, position);
            }

            // Any mouse movement halts a fade that began after an earlier mouse leave.
            timer.Stop();

        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            timer.Start();
        }

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Elapsed runs on a worker thread, so the opacity change is sent to the UI dispatcher.
            if (Application.Current != null)
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    SetOpacity();
                }));
        }
        private void SetOpacity()
        {
            if (closest != null)
            {
                var opacity = closest.Opacity;
                // Opacity drops by 0.1 per tick, so a full highlight fades in about ten ticks,
                // roughly one second, and is clamped at zero.
                opacity -= 0.1;
                if (opacity < 0) opacity = 0;
                closest.Opacity = opacity;
                if (opacity == 0)
                {
                    timer.Stop();
                }
            }
        }
    }
}
