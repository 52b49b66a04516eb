/*
 * Finds the tide at a given time and place by picking the closest tide station within the search
 * radius. It then asks the data service for that station's records over the widest possible
 * DateTime span. The station itself then interpolates them for the requested time.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Tides;

namespace ElleVo.Surface.Tides.Models
{
	public static class TideInterpolation
	{
		public static Length GetTideFromNearestStation(DateTime time, TimeSearchMethod timeInterpMethod, Geographic2D queryLocation, Length searchRadius, IList<TideStation> tideStations, ITideDataService dataService)
		{

			Length nearestDistance = Length.PositiveInfinity;
			TideStation nearestStation = null;

			// An empty list leaves nearestStation null, so the exception below is thrown.
			foreach (var currentStation in tideStations) {
				Length currentDistance = Geodesy.Instance.Working.Inverse(queryLocation, currentStation.Geographic2D).Range;

				// The comparison is strict, so a station exactly at the radius is excluded, and on
				// equal distances the earlier station in the list is kept.
				if ((currentDistance < searchRadius) && (currentDistance < nearestDistance)) {
					nearestDistance = currentDistance;
					nearestStation = currentStation;
				}
			}

			// Throw an exception if the nearest station is not found
			if (nearestStation == null) { throw new Exception("No tide stations fit the search criteria"); }

			// otherwise, recover the tide data
			var tideRecords = dataService.GetTideRecords(nearestStation.TideStationId, DateTime.MinValue, DateTime.MaxValue);

			// Calculate our interpolated tide and return it.
			return nearestStation.FindTide(time, tideRecords, timeInterpMethod);
		}
	}
}
