namespace ElleVo.Common.Charts
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    using Infragistics.Controls.Charts;

    /// <summary>
    /// Grid used in a series' marker template to highlight the point under the mouse. Each grid
    /// registers itself while it is loaded, so a chart can find every marker of a series through
    /// Items() and fade them in and out. A VisibilityItem inside the grid is its tag, the part
    /// shown only for the closest marker.
    /// </summary>
    public class TrackingGrid : Grid
    {
        /// <summary>
        /// Loaded grids. Weak references, so a marker the chart has dropped without unloading does
        /// not stay alive through this list.
        /// </summary>
        private static readonly List<WeakReference<TrackingGrid>> loadedGrids = new List<WeakReference<TrackingGrid>>();

        public TrackingGrid()
        {
            Loaded += (s, e) => Register(this);
            Unloaded += (s, e) => Unregister(this);
        }

        /// <summary>
        /// The loaded tracking grids with the series that shows each and its VisibilityItem tag
        /// (null where the template has none).
        /// </summary>
        public static IEnumerable<TrackingGridItem> Items()
        {
            List<TrackingGrid> grids;
            lock (loadedGrids)
            {
                loadedGrids.RemoveAll(r => !r.TryGetTarget(out _));
                grids = loadedGrids.Select(r => r.TryGetTarget(out var g) ? g : null).Where(g => g != null).ToList();
            }

            return grids.Select(g => new TrackingGridItem(FindSeries(g), g, FindVisibilityItem(g))).ToList();
        }

        private static void Register(TrackingGrid grid)
        {
            lock (loadedGrids)
            {
                if (!loadedGrids.Any(r => r.TryGetTarget(out var g) && g == grid))
                    loadedGrids.Add(new WeakReference<TrackingGrid>(grid));
            }
        }

        private static void Unregister(TrackingGrid grid)
        {
            lock (loadedGrids)
            {
                loadedGrids.RemoveAll(r => !r.TryGetTarget(out var g) || g == grid);
            }
        }

        /// <summary>
        /// The series whose visual tree holds the grid, or null.
        /// </summary>
        private static Series FindSeries(DependencyObject item)
        {
            while (item != null)
            {
                if (item is Series series) return series;
                item = VisualTreeHelper.GetParent(item) ?? LogicalTreeHelper.GetParent(item);
            }
            return null;
        }

        private static FrameworkElement FindVisibilityItem(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is VisibilityItem visibilityItem) return visibilityItem;
                var found = FindVisibilityItem(child);
                if (found != null) return found;
            }
            return null;
        }
    }

    /// <summary>
    /// A tracking grid with the series it belongs to and its tag.
    /// </summary>
    public class TrackingGridItem
    {
        public TrackingGridItem(Series series, TrackingGrid item, FrameworkElement visibilityItem)
        {
            Series = series;
            Item = item;
            VisibilityItem = visibilityItem;
        }

        public Series Series { get; }

        public TrackingGrid Item { get; }

        public FrameworkElement VisibilityItem { get; }
    }
}
