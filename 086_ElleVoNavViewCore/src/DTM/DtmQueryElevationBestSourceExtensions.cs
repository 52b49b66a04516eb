/*
 * Lets callers query an elevation directly on an IDtmService. Each call creates a new best-source
 * strategy, and a null service returns Length.Invalid.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.DTM
{
	public static class DtmQueryElevationBestSourceExtensions
	{
		public static Length QueryElevation(this IDtmService? dtmProvider, Projected2D location)
		{
			if (dtmProvider == null)
				return Length.Invalid;
			var queryService = new DtmQueryElevationBestSource(dtmProvider);
			return queryService.QueryElevation(location);
		}

		public static Length QueryElevation(this IDtmService? dtmProvider, Geographic2D location)
		{
			if (dtmProvider == null)
				return Length.Invalid;
			var queryService = new DtmQueryElevationBestSource(dtmProvider);
			return queryService.QueryElevation(location);
		}
	}
}
