/*
 * Profile query that reads every elevation from one fixed DTM.
 */
namespace ElleVo.NavViewCore.DTM
{
	public class DtmQueryElevationProfileSingleSource : DtmQueryElevationProfile
	{
		public DtmQueryElevationProfileSingleSource(IQueryableDtm dtm) : base(new DtmQueryElevationSingleSource(dtm))
		{
		}
	}
}
