/*
 * Lets callers get an elevation profile or a DTM intersection directly from a provider or service.
 * Each call builds a new best-source profile query. A null receiver returns an empty sequence or
 * null instead of throwing.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System.Collections.Generic;
using System.Linq;

namespace ElleVo.NavViewCore.DTM
{
	public static class DtmQueryElevationProfileBestSourceExtensions
	{
		/// <summary>
		/// The returned sequence is lazy, so the DTMs are queried only when the caller enumerates
		/// it.
		/// </summary>
		public static IEnumerable<ProfilePoint> QueryElevationProfile(
			this IQueryableDtmProvider dtmProvider,
			Projected2D start,
			Projected2D end,
			Length interval,
			Length startingStation)
		{
			if (dtmProvider == null)
				return Enumerable.Empty<ProfilePoint>();
			var profileQuery = new DtmQueryElevationProfileBestSource(dtmProvider);
			return profileQuery.QueryProfile(start, end, interval, startingStation);
		}

		public static IEnumerable<ProfilePoint> QueryElevationProfile(
			this IQueryableDtmProvider dtmProvider,
			Geographic2D start,
			Geographic2D end,
			Length interval,
			Length startingStation)
		{
			if (dtmProvider == null)
				return Enumerable.Empty<ProfilePoint>();
			var profileQuery = new DtmQueryElevationProfileBestSource(dtmProvider);
			return profileQuery.QueryProfile(start, end, interval, startingStation);
		}

		/// <summary>
		/// Returns null both for a null service and when the ray never reaches the target
		/// elevation.
		/// </summary>
		public static IntersectionPoint? IntersectDtm(
			this IDtmService dtmProvider,
			Geographic2D start,
			Angle azimuth,
			Length totalDistance,
			Length interval,
			Length targetElevation)
		{
			if (dtmProvider == null)
				return null;
			var profileQuery = new DtmQueryElevationProfileBestSource(dtmProvider);
			return profileQuery.IntersectDtm(start, azimuth, totalDistance, interval, targetElevation);
		}
	}
}
