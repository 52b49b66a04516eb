/*
 * Builds the report's histogram graphics. Each add call creates a ReportGraphicData and renders
 * one or two HistogramView charts into it, using the report's shared width and height. The graphic
 * is appended once rendering finishes. Disposing the collection disposes every graphic it holds.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using ElleVo.Common.Charts;

namespace ElleVo.UsblCal.Reports.ViewModels;

public class HistogramCollection : Collection<ReportGraphicData>, IDisposable
{
    public async Task AddDualAsync(HistogramView hist1, HistogramView hist2, string title)
    {
        var data = new ReportGraphicData()
        {
            Title = title, SubTitle1 = LocalizedResources.Strings.Before, SubTitle2 = LocalizedResources.Strings.After,
        };

        // Add runs only after rendering completes, so if CreateSideBySideAsync throws, the
        // collection is left unchanged.
        await data.CreateSideBySideAsync(UsblCalReportViewModel.GraphicWidth, UsblCalReportViewModel.GraphicHeight,
            hist1, hist2, LocalizedResources.Strings.Before, LocalizedResources.Strings.After);

        Add(data);
    }

    public async Task AddSingleAsync(HistogramView hist1, string title)
    {
        var data = new ReportGraphicData()
        {
            Title = title,
        };

        await data.CreateSideBySideAsync(UsblCalReportViewModel.GraphicWidth, UsblCalReportViewModel.GraphicHeight,
            hist1, null, null, null);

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
