/*
 * Fluent helpers that fill a FinancialAverageChartViewModel in place and return the same instance,
 * so the calls chain.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Brushes = System.Windows.Media.Brushes;

namespace ElleVo.Common.Charts.ViewModels
{
    public static class Extensions
    {
        public static FinancialAverageChartViewModel WithData(this FinancialAverageChartViewModel chart, IEnumerable<FinancialItem> data)
        {
            // Appends rather than replaces, so calling WithData twice keeps both sets of items.
            chart.Items.AddRange(data);
            return chart;
        }

        public static FinancialAverageChartViewModel WithStartEnd(this FinancialAverageChartViewModel chart, DateTime? startTime, DateTime? endTime)
        {
            chart.StartTime = startTime;
            chart.EndTime = endTime;
            return chart;
        }
    }
}
