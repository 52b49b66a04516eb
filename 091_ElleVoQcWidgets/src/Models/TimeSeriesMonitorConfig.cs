/*
 * Bundles the settings of one time-series monitor, including its monitored sources and value
 * overlays, and compares two such bundles by value. The constructor rejects null collections, so
 * Equals can read both counts without null checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ElleVo.QcWidgets.ViewModels;

namespace ElleVo.QcWidgets.Models
{
    internal class TimeSeriesMonitorConfig : IEquatable<TimeSeriesMonitorConfig>
    {
        public TimeSeriesMonitorConfig(
            IReadOnlyCollection<TimeSeriesSourceConfigItem> monitoredSources,
            IReadOnlyCollection<ValueOverlayConfig> valueOverlays)
        {
            if (monitoredSources == null)
                throw new ArgumentNullException();
            if (valueOverlays == null)
                throw new ArgumentNullException();

            MonitoredSources = monitoredSources;
            ValueOverlays = valueOverlays;
        }

        public string Title { get; set; }
        public bool ShowLegend { get; set; }
        public DockEdge LegendEdge { get; set; }
        public bool ShowTable { get; set; }
        public TimeSpan BufferDuration { get; set; }
        public IReadOnlyCollection<TimeSeriesSourceConfigItem> MonitoredSources { get; }
        public IReadOnlyCollection<ValueOverlayConfig> ValueOverlays { get; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
        public Color TextColor { get; set; }
        public TimeSpan UpdateInterval { get; set; }

        /// <summary>
        /// Cheap checks on single values and collection counts run first, so unequal configs are
        /// rejected before any item is compared. SequenceEqual uses the default equality comparer,
        /// which calls each item's IEquatable Equals. It is order-sensitive, so the same sources in
        /// a different order make two configs unequal. FontSize is compared exactly as a double.
        /// </summary>
        public virtual bool Equals(TimeSeriesMonitorConfig other)
        {
            if (other == null) return false;
            if (Title != other.Title
                || ShowLegend != other.ShowLegend
                || ShowTable != other.ShowTable
                || BufferDuration != other.BufferDuration
                || MonitoredSources.Count != other.MonitoredSources.Count
                || ValueOverlays.Count != other.ValueOverlays.Count
                || UpdateInterval != other.UpdateInterval
                || other.LegendEdge != LegendEdge)
            {
                return false;
            }

            if (FontSize != other.FontSize || FontWeight != other.FontWeight || TextColor != other.TextColor)
            {
                return false;
            }

            return MonitoredSources.SequenceEqual(other.MonitoredSources)
                   && ValueOverlays.SequenceEqual(other.ValueOverlays);
        }
    }
}
