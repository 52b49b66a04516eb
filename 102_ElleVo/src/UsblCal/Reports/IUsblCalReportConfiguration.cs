/*
 * Boolean switches choosing which maps and charts go into a report. Most come in before and after
 * pairs for slant-range, beacon and USBL residual time series and histograms. The interface also
 * inherits IReportConfiguration and IXSerializable.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Reports;

namespace ElleVo.UsblCal.Reports
{
    public interface IUsblCalReportConfiguration : IReportConfiguration, IXSerializable
    {
        bool IncludeBeforeMap { get; set; }

        bool IncludeAfterMap { get; set; }

        /// <summary>
        /// This is the only switch without a before and after pair.
        /// </summary>
        bool IncludeVesselPositionMap { get; set; }

        bool IncludeBeforeSlantRangeResidualTimeSeries { get; set; }

        bool IncludeAfterSlantRangeResidualTimeSeries { get; set; }

        bool IncludeBeforeSlantRangeResidualHistogram { get; set; }

        bool IncludeAfterSlantRangeResidualHistogram { get; set; }

        bool IncludeBeforeBeaconTimeSeries { get; set; }

        bool IncludeAfterBeaconTimeSeries { get; set; }

        bool IncludeBeforeBeaconHistogram { get; set; }

        bool IncludeAfterBeaconHistogram { get; set; }
       
        bool IncludeBeforeUsblResidualTimeSeries { get; set; }

        bool IncludeAfterUsblResidualTimeSeries { get; set; }

        bool IncludeBeforeUsblResidualHistogram { get; set; }

        bool IncludeAfterUsblResidualHistogram { get; set; }
    }
}
