/*
 * Holds a bar-chart monitor's settings: the time-series settings plus a minimum and maximum value,
 * with value equality. It can be built from sources and overlays, or copied from an existing
 * time-series config. Equality checks both bounds and then the base config's equality.
 */
using System;
using System.Collections.Generic;

namespace ElleVo.QcWidgets.Models
{
    internal class BarChartMonitorConfig : TimeSeriesMonitorConfig, IEquatable<BarChartMonitorConfig>
    {
        public BarChartMonitorConfig(IReadOnlyCollection<TimeSeriesSourceConfigItem> monitoredSources,
            IReadOnlyCollection<ValueOverlayConfig> valueOverlays) : base(monitoredSources, valueOverlays)
        {

        }

        /// <summary>
        /// Copies the base config's sources, overlays and display settings; MinimumValue and
        /// MaximumValue stay 0.
        /// </summary>
        public BarChartMonitorConfig(TimeSeriesMonitorConfig baseItem) : base(baseItem.MonitoredSources,
            baseItem.ValueOverlays)
        {
            Title = baseItem.Title;
            ShowLegend = baseItem.ShowLegend;
            LegendEdge = baseItem.LegendEdge;
            ShowTable = baseItem.ShowTable;
            BufferDuration = baseItem.BufferDuration;
            FontWeight = baseItem.FontWeight;
            FontSize = baseItem.FontSize;
            TextColor = baseItem.TextColor;
        }

        public double MinimumValue { get; set; }
        public double MaximumValue { get; set; }

        #region '  == operators   '
        public bool Equals(BarChartMonitorConfig other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;

            // double.Equals treats two NaN bounds as equal, unlike ==.
            return MinimumValue.Equals(other.MinimumValue)
                   && MaximumValue.Equals(other.MaximumValue) && base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact runtime type, so a base config or a subclass instance never
            // equals this one.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((BarChartMonitorConfig) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Equal objects always have equal bounds, so hashing only the bounds keeps equal
                // objects hashing alike.
                return (MinimumValue.GetHashCode() * 397) ^ MaximumValue.GetHashCode();
            }
        }

        public static bool operator ==(BarChartMonitorConfig left, BarChartMonitorConfig right)
        {
            // Static object.Equals returns true for two nulls and false for one null; otherwise it
            // calls the override.
            return Equals(left, right);
        }

        public static bool operator !=(BarChartMonitorConfig left, BarChartMonitorConfig right)
        {
            return !Equals(left, right);
        }

        #endregion

    }
}
