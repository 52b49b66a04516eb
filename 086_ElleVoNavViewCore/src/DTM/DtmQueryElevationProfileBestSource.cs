/*
 * Profile query that asks all used DTMs in priority order through the best-source strategy.
 */
namespace ElleVo.NavViewCore.DTM
{
    public class DtmQueryElevationProfileBestSource : DtmQueryElevationProfile
    {
        public DtmQueryElevationProfileBestSource(IQueryableDtmProvider provider) : base(new DtmQueryElevationBestSource(provider))
        {
        }
    }
}
