/*
 * Builds the report's time-series graphics. Each add call renders one or two
 * DataEditingTimeSeriesView charts, stacked bottom and top, into a new ReportGraphicData sized by
 * the report's shared width and height, then appends it. Disposal disposes every held graphic.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ElleVo.Common.Charts.Views;

namespace ElleVo.UsblCal.Reports.ViewModels;

public class TimeSeriesCollection : Collection<ReportGraphicData>, IDisposable
{
    public async Task AddDualAsync(DataEditingTimeSeriesView ts1, DataEditingTimeSeriesView ts2, string title)
    {
        var data = new ReportGraphicData()
        {
            Title = title,
        };

        await data.CreateBottomTopAsync(UsblCalReportViewModel.GraphicWidth, UsblCalReportViewModel.GraphicHeight, ts1,
            ts2, LocalizedResources.Strings.Before, LocalizedResources.Strings.After);

        Add(data);
    }

    public async Task AddSingleAsync(DataEditingTimeSeriesView ts, string title)
    {
        var data = new ReportGraphicData()
        {
            Title = title,
        };

        // The single form passes null for the second view and both captions, so only one chart is
        // supplied.
        await data.CreateBottomTopAsync(UsblCalReportViewModel.GraphicWidth, UsblCalReportViewModel.GraphicHeight, ts,
            null, null, null);

        Add(data);
    }

    public void Dispose()
    {
        foreach (var item in this)
        {
            item.Dispose();
        }
    }
}
