/*
 * Builds elevation profiles along lines, finds where a ray first reaches a target elevation, and
 * produces chart points for a polyline route, all through the elevation strategy the subclass
 * passes in. QueryProfile samples one line at a fixed interval. CreateChartProfile chains those
 * samples leg by leg, splits them wherever elevations are invalid, simplifies each piece with
 * Douglas-Peucker and separates the pieces with NaN points. IntersectDtm scans coarsely, rescans
 * finely near the first hit, and interpolates between the last sample below the target and the
 * first one at or above it.
 */
using ElleVo.Common;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Helpers;
using ElleVo.Common.Units;
using ElleVo.Geodetics.Extensions;
using static ElleVo.Geodetics.Extensions.CoordinateExtensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace ElleVo.NavViewCore.DTM
{
	public abstract class DtmQueryElevationProfile : IDtmQueryElevationProfileStrategy
	{
		private readonly IDtmQueryElevationStrategy queryStrategy;

		protected DtmQueryElevationProfile(IDtmQueryElevationStrategy queryStrategy)
		{
			this.queryStrategy = queryStrategy;
		}

		/// <summary>
		/// Lazily yields one point per sample from GetPointsOnLine. Distance is startingStation
		/// plus the straight distance from start, so stations stay continuous when legs are
		/// chained. No elevation is queried until the sequence is enumerated.
		/// </summary>
		public IEnumerable<ProfilePoint> QueryProfile(Projected2D start, Projected2D end, Length interval, Length startingStation)
		{
			var coordinates = Projected2D.GetPointsOnLine(start, end, interval);
			foreach (var coordinate in coordinates)
			{
				yield return new ProfilePoint
				{
					Distance = startingStation + start.DistanceTo(coordinate),
					Elevation = queryStrategy.QueryElevation(coordinate)
				};
			}
		}

		public IEnumerable<ProfilePoint> QueryProfile(Geographic2D start, Geographic2D end, Length interval, Length startingStation)
		{
			var coordinates = start.GetPointsOnLine(end, interval);
			foreach (var geographic2D in coordinates)
			{
				Length distanceAlongLine = startingStation + start.DistanceTo(geographic2D);
				Length elevation = queryStrategy.QueryElevation(geographic2D);
				yield return new ProfilePoint
				{
					Distance = distanceAlongLine,
					Elevation = elevation
				};
			}
		}

		public IntersectionPoint? IntersectDtm(Geographic2D start, Angle azimuth, Length totalDistance, Length interval, Length targetElevation)
		{
			IQueryableDtm? dtmUsedInQuery = null;

			// Step 1: Find the segment where the DTM is above the target elevation
			Geographic2DStation? bestMatchStartLocation = null;
			// Coarse pass at the caller's interval. After the break, dtmUsedInQuery holds whatever
			// the strategy reported for the first sample that is not below the target.
			var coordinates = start.GetPointsOnLine(azimuth, totalDistance, interval, Length.Empty, Length.Empty, true);
			foreach (var p in coordinates)
			{
				if (queryStrategy.QueryElevation(p.Geographic2D, out dtmUsedInQuery) < targetElevation)
					continue;

				bestMatchStartLocation = p;
				break;
			}

			if (bestMatchStartLocation == null || dtmUsedInQuery == null)
				return null;

			// The DTM's grid spacing is converted through its horizontal CRS, and the Easting of
			// the result sets the fine-scan step below.
			var workingDtmToDtmTransformation =
				dtmUsedInQuery.HorizontalCrs.ToCoordinate(dtmUsedInQuery.GridSpacing, dtmUsedInQuery.GridSpacing, 0) as Projected2D;

			if (workingDtmToDtmTransformation == null)
				return null;

			Geographic2DStation? previousStation = null;
			Length previousElevation = Length.Empty;
			// Step 2: Refine the search by narrowing down the location using interpolation
			var minDistanceForIntersectionSearchMeasured = workingDtmToDtmTransformation.Easting;
			// Fine pass at a third of that spacing. It starts two coarse intervals before the
			// coarse hit so that the crossing falls inside the rescanned range.
			var coordinatesForIntersectionSearch = start.GetPointsOnLine(
				azimuth,
				totalDistance,
				minDistanceForIntersectionSearchMeasured.Divide(3.0),
				bestMatchStartLocation.Station - interval * 2,
				Length.Empty, true);

			foreach (var station in coordinatesForIntersectionSearch)
			{
				var elevation = queryStrategy.QueryElevation(station.Geographic2D, out dtmUsedInQuery);

				if (elevation < targetElevation)
				{
					previousStation = station;
					previousElevation = elevation;
					continue;
				}

				// bestMatch is the first location found to be above the minimum target elevation
				if (previousStation == null)
				{
					return new IntersectionPoint
					{
						Distance = station.Station,
						Elevation = elevation,
						Geographic2D = station.Geographic2D
					};
				}

				// Gives the fraction of the way from the previous sample to this one at which the
				// target is reached. For example, previous 90 m, current 110 m and target 100 m
				// give 0.5. Latitude, longitude, station and elevation are each interpolated
				// linearly by that fraction.
				double percentageInterp = (targetElevation.Metres - previousElevation.Metres) / (elevation.Metres - previousElevation.Metres);

				var deltaLat = station.Geographic2D.Lat - previousStation.Geographic2D.Lat;
				var iLat = previousStation.Geographic2D.Lat.Add(deltaLat * percentageInterp);

				var deltaLon = station.Geographic2D.Lon - previousStation.Geographic2D.Lon;
				var iLon = previousStation.Geographic2D.Lon.Add(deltaLon * percentageInterp);
				return new IntersectionPoint
				{
					Distance = Length.FromMetres(MathHelpers.Lerp(previousStation.Station.Metres, station.Station.Metres, percentageInterp)),
					Geographic2D = new Geographic2D(iLat, iLon, start.CrsCode),
					Elevation = Length.FromMetres(MathHelpers.Lerp(previousElevation.Metres, elevation.Metres, percentageInterp))
				};
			}

			// If no crossing of the target elevation was detected, return null
			return null;
		}

		/// <summary>
		/// Splits a profile into runs of consecutive points with valid elevations. Invalid points
		/// are dropped and act as separators, and an empty run is never yielded. For example,
		/// valid, valid, invalid, valid yields a list of two points and then a list of one.
		/// </summary>
		private static IEnumerable<List<ProfilePoint>> SegmentProfile(IEnumerable<ProfilePoint> profile)
		{
			bool isInvalid = false;
			var profileSegment = new List<ProfilePoint>();
			foreach (var point in profile)
			{
				if (point.Elevation.IsInvalid)
				{
					if (!isInvalid)
					{
						isInvalid = true;
						if (profileSegment.Any())
						{
							yield return profileSegment;
							// A new list is created only when the next valid point arrives, so a
							// yielded list is never appended to afterwards.
							profileSegment = null;
						}
					}
					continue;
				}
				if (isInvalid)
				{
					isInvalid = false;
					profileSegment = new List<ProfilePoint>();
				}
				profileSegment.Add(point);
			}
			if (profileSegment != null && profileSegment.Any())
			{
				yield return profileSegment;
			}
		}

		public IList<Point> CreateChartProfile(IList<Geographic2D> coordinates,
			Length interval,
			LengthUnit horizontalUnit,
			LengthUnit verticalUnit,
			Length verticalTolerance)
		{
			var profileSegments = new List<List<ProfilePoint>>();
			Length stationOffset = Length.Empty;
			// Each consecutive pair of coordinates is one leg. A leg shorter than the 0.0001
			// epsilon is skipped and does not advance the station.
			for (int i = 1; i < coordinates.Count; i++)
			{
				Geographic2D start = coordinates[i - 1];
				Geographic2D end = coordinates[i];
				Length length = start.DistanceTo(end);
				if (length.EQ(Length.Empty, new ElleVo.Common.Extensions.RealExtensions.Epsilon(0.0001)))
					continue;
				IEnumerable<ProfilePoint> profile = QueryProfile(start, end, interval, stationOffset);

				// AddRange enumerates the lazy profile here, so all DTM queries for the leg run at
				// this point.
				profileSegments.AddRange(SegmentProfile(profile));
				// Move the starting station forward to account for the distance of this segment
				stationOffset += length;
			}

			var result = new List<Point>();
			Point? lastPointOfPreviousSegment = null;
			foreach (var profilePoints in profileSegments)
			{
				var segmentPoints = profilePoints.Select(i =>
				{
					var result = new Point();
					Length length = i.Distance;
					length = length.ToUnitType(horizontalUnit);
					result.X = length.Value;
					length = i.Elevation;
					length = length.ToUnitType(verticalUnit);
					result.Y = length.Value;
					return result;
				}).ToList();

				double verticalConvertedTolerance = verticalTolerance.ToUnitType(verticalUnit).Value!;

				// Returns the indices of the points kept. The tolerance is first converted to the
				// chart's vertical unit so that it matches the Y values.
				var simplifiedIndices = DouglasPeuker.DouglasPeuckerReduction(segmentPoints, verticalConvertedTolerance);

				// If this piece starts more than the 0.001 tolerance past the end of the previous
				// piece, a point with NaN elevation is inserted midway to mark the gap.
				if (IsDiscontinuous(lastPointOfPreviousSegment, segmentPoints[simplifiedIndices.First()]))
				{
					result.Add(GetNanAtAverageX(lastPointOfPreviousSegment!.Value, segmentPoints[simplifiedIndices.First()]));
				}

				result.AddRange(simplifiedIndices.Select(idx => segmentPoints[idx]));

				lastPointOfPreviousSegment = segmentPoints.Last();
			}

			return result;
		}

		private static bool IsDiscontinuous(Point? lastPointOfPreviousSegment, Point firstPointInNewSegment)
		{
			if (!lastPointOfPreviousSegment.HasValue)
				return false;
			const double DEFAULT_STATION_DISCONTINUITY_TOLERANCE = 0.001;
			Length discontinuity = Length.FromProjected2D(firstPointInNewSegment.X - lastPointOfPreviousSegment.Value.X);
			return discontinuity.Metres > DEFAULT_STATION_DISCONTINUITY_TOLERANCE;
		}

		private static Point GetNanAtAverageX(Point lastPointOfPreviousSegment, Point firstPointInNewSegment)
		{
			return new Point((lastPointOfPreviousSegment.X + firstPointInNewSegment.X) / 2, double.NaN);
		}
	}
}
