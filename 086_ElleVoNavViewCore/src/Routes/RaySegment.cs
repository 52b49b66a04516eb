/*
 * Models a straight, infinitely long route segment that runs from a reference position in one
 * direction only, either onward from it or up to it. Positions are turned into plain points in the
 * unit of the reference easting, projected onto the unit direction vector, and turned back into
 * projected coordinates, so all geometry uses that one unit. Stations are linear in distance from
 * the reference. SetStationData fixes the reference station and the scale factor, and GetStation,
 * GetDistanceFromStart and ProjectToSegment read those two values, so they depend on that call
 * having been made.
 */
using System;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Extensions;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
	public class RaySegment : ISegment
	{
		/// <summary>
		/// Rejects an invalid reference position. The direction is normalised so along and across
		/// distances come out in the reference unit, and both station data objects get an infinite
		/// segment length.
		/// </summary>
		public RaySegment(Projected2D referencePosition, Vector direction,
			bool isReferenceAtStart)
		{
			if (referencePosition.IsValid == false) { throw new ArgumentException(); }
			ReferencePosition = referencePosition;
			ReferencePoint = ToInternalPoint(referencePosition);
			IsReferenceAtStart = isReferenceAtStart;

			this.b = direction;
			b.Normalize();
			ForwardBearing = b.GetBearing();

			// Equals 1, within rounding, after normalising a non-zero direction; it is the divisor
			// of the projection in ProjectToSegment.
			bDotb = Vector.Multiply(b, b);

			TrueStationData = new RaySegmentStationData(IsReferenceAtStart)
			{
				SegmentLength = Length.PositiveInfinity
			};
			ScaledStationData = new RaySegmentStationData(IsReferenceAtStart)
			{
				SegmentLength = Length.PositiveInfinity
			};
		}

		/// <summary>
		/// Copies only the geometry: labels, Name, the reference station and the scale factor start
		/// at their defaults and must be set again.
		/// </summary>
		public RaySegment(RaySegment other) :
			this(other.ReferencePosition, other.b, other.IsReferenceAtStart)
		{
		}

		/// <summary>
		/// Builds Name as "start -&gt; end", for example "A -&gt; B", and returns the same instance
		/// so the call can be chained after construction.
		/// </summary>
		public RaySegment WithLabel(string startLabel, string endLable)
		{
			StartLabel = startLabel;
			EndLabel = endLable;

			Name = $"{StartLabel} -> {EndLabel}";

			return this;
		}

		public Projected2D ReferencePosition { get; }
		private Point ReferencePoint { get; }

		/// <summary>
		/// The unit of the reference easting is the working unit for every internal point and
		/// distance below.
		/// </summary>
		private LengthUnit LengthUnit => ReferencePosition.Easting.Units;

		private Point ToInternalPoint(Projected2D projected2D) => projected2D.ToPoint(LengthUnit);
		private Projected2D ToProjected2DFromInternalPoint(Point point) =>
			new Projected2D(point, LengthUnit);

		private double ToInternalDistance(Length length) => length.ToUnitType(LengthUnit).Value;
		private Length ToLengthFromInternalDistance(double value) =>
			Length.FromUnit(value, LengthUnit);

		public Vector Direction => b;
		public Angle ForwardBearing { get; }

		public Length StationAtReference { get; private set; }

		public double StationScaleFactor { get; set; }

		/// <summary>
		/// When the reference is at the end the ray has no start, so the start station is negative
		/// infinity times the scale factor; otherwise it is the reference station. StationAtEnd
		/// mirrors this.
		/// </summary>
		public Length StationAtStart
		{
			get
			{
				if (IsReferenceAtStart == false)
				{
					return Length.NegativeInfinity * StationScaleFactor;
				}

				return StationAtReference;
			}
		}

		public Length StationAtEnd
		{
			get
			{
				if (IsReferenceAtStart == false)
				{
					return StationAtReference;
				}

				return Length.PositiveInfinity * StationScaleFactor;
			}
		}

		public StationData TrueStationData { get; }

		public StationData ScaledStationData { get; }

		public string StartLabel { get; private set; }
		public string EndLabel { get; private set; }

		public string Name { get; private set; }


		/// <summary>
		/// Tolerance in the reference unit that lets a point exactly abreast of the reference count
		/// as on the ray.
		/// </summary>
		const double Epsilon = 1e-10;

		private Vector b;
		private readonly double bDotb;


		public bool IsReferenceAtStart { get; }

		public Length SegmentLength => Length.PositiveInfinity;

		public double Bulge => 0;

		/// <summary>
		/// The dot product of the offset from the reference with the unit direction is the signed
		/// distance along the ray. With the reference at the start, values at or ahead of the
		/// reference are accepted; otherwise values at or behind it are accepted.
		/// </summary>
		public bool IsPerpendicularToSegment(Projected2D testPosition)
		{
			var lineToTest = ToInternalPoint(testPosition) - ReferencePoint;
			var dot = Vector.Multiply(lineToTest, b);

			if (IsReferenceAtStart && dot >= -Epsilon)
			{
				return true;
			}

			if (IsReferenceAtStart == false && dot <= Epsilon)
			{
				return true;
			}

			return false;
		}

		public SegmentTrackingData ProjectToSegment(Projected2D testPosition)
		{
			var trackingData = new SegmentTrackingData(testPosition, this)
			{
				ForwardBearing = ForwardBearing
			};

			// vector from reference position to T
			var u = ToInternalPoint(testPosition) - ReferencePoint;

			// t is the signed distance from the reference along the ray, v is the foot of the
			// perpendicular relative to the reference, and C is that foot as an absolute point.
			double t = Vector.Multiply(u, b);
			Vector v = t / bDotb * b;
			Point C = ReferencePoint + v;
			//get the distance along the reference line

			if (t >= 0)
			{
				// The along distance carries the sign of t, so points behind the reference get
				// negative values.
				trackingData.AlongSegmentDistance = ToLengthFromInternalDistance(v.Length);
			}
			else
			{
				trackingData.AlongSegmentDistance = ToLengthFromInternalDistance(-v.Length);
			}


			var w = u - v;
			// Points left of the direction get a negative off distance. With direction (1,0),
			// reference (0,0) and test point (3,4), t is 3 and w is (0,4). The cross product is 4,
			// so along is 3 and off is −4.
			if (Vector.CrossProduct(b, u) > 0)
			{
				// means that test position is to the left of the reference line
				trackingData.OffSegmentDistance = ToLengthFromInternalDistance(-w.Length);
			}
			else
			{
				trackingData.OffSegmentDistance = ToLengthFromInternalDistance(w.Length);
			}

			// see whether the perpendicular from the point to the line falls within the line
			// segment


			if (IsReferenceAtStart)
			{
				if (t >= -Epsilon)
				{
					trackingData.IsPerpendicularToSegment = true;
					trackingData.ClosestPointOnSegment = ToProjected2DFromInternalPoint(C);
					trackingData.DistanceFromPerpendicular = Length.Empty;
					trackingData.Station = GetStation(trackingData.AlongSegmentDistance);
				}
				else
				{
					// The along distance is negative here, and the station is pinned to the
					// reference station rather than extrapolated.
					trackingData.IsPerpendicularToSegment = false;

					// falls before the start of the line so record start of
					// line as the closest point
					trackingData.ClosestPointOnSegment = ReferencePosition;

					//and measure it's distance
					trackingData.DistanceFromPerpendicular = trackingData.AlongSegmentDistance;
					trackingData.Station = StationAtReference;
				}
			}
			else
			{
				// reference is at end
				if (t < Epsilon)
				{
					trackingData.IsPerpendicularToSegment = true;
					trackingData.ClosestPointOnSegment = ToProjected2DFromInternalPoint(C);
					trackingData.DistanceFromPerpendicular = Length.Empty;
					// With the reference at the end, points on the ray have negative along
					// distances, so GetStation yields stations below the reference station.
					trackingData.Station = GetStation(trackingData.AlongSegmentDistance);
				}
				else
				{
					trackingData.IsPerpendicularToSegment = false;

					// falls after the end of the line so record end of
					// line as the closest point
					trackingData.ClosestPointOnSegment = ReferencePosition;

					//and measure it's distance
					trackingData.DistanceFromPerpendicular = trackingData.AlongSegmentDistance;
					// Here the along distance is positive, beyond the end, and the station is
					// again pinned to the reference station.
					trackingData.Station = StationAtReference;
				}
			}

			return trackingData;
		}

		/// <summary>
		/// Stores only the reference station and scale factor and returns the input station
		/// unchanged.
		/// </summary>
		public Length SetStationData(Length station, double scaleFactor)
		{
			if (station.IsValid == false)
			{
				throw new ArgumentException();
			}

			StationAtReference = station;
			StationScaleFactor = scaleFactor;

			return station;
		}

		/// <summary>
		/// For a reference station of 1000 m, scale factor 1.0002 and 500 m down the line, the
		/// result is 1000 + 500 × 1.0002 = 1500.1 m. Negative distances give stations before the
		/// reference.
		/// </summary>
		public Length GetStation(Length distanceDownLine)
		{
			return StationAtReference + (distanceDownLine * StationScaleFactor);
		}

		public LineSegment CreatePerpendicular(Length distanceFromReference,
			Length startOfLineOffset, Length endOfLineOffset)
		{
			// The negated perpendicular is the sideways direction shared with CreatePointOnLine
			// and CreateOffset, so a positive offset lands on the same side in all three.
			var perp = b.GetPerpendicular();

			perp *= -1;

			// The centre lies distanceFromReference along the ray from the reference. A negative
			// offset puts that end of the line on the opposite side.
			var centreOfLinePoint = ReferencePoint + ToInternalDistance(distanceFromReference) * b;

			var startOfLinePoint = centreOfLinePoint + perp * ToInternalDistance(startOfLineOffset);
			var endOfLinePoint = centreOfLinePoint + perp * ToInternalDistance(endOfLineOffset);

			return new LineSegment(
				ToProjected2DFromInternalPoint(startOfLinePoint),
				ToProjected2DFromInternalPoint(endOfLinePoint));
		}

		public Projected2D CreatePointOnLine(Length distanceFromStartOfSegment,
			Length offlineDistance)
		{
			// The distance is measured from the reference point. For a ray whose reference is at
			// the end, points on the ray need negative distances, as GetDistanceFromStart returns.
			Point point = ReferencePoint + b * ToInternalDistance(distanceFromStartOfSegment);

			// An offline distance equal to Length.Empty skips the sideways shift.
			if (offlineDistance != Length.Empty)
			{
				var perp = b.GetPerpendicular();
				perp *= -1;
				point += perp * ToInternalDistance(offlineDistance);
			}

			return ToProjected2DFromInternalPoint(point);
		}

		public ISegment CreateOffset(Length distance)
		{
			var perp = (b.GetPerpendicular() * -1) * ToInternalDistance(distance);

			// The returned ray keeps direction and orientation but has fresh station data and no
			// labels.
			Point offsetReferencePoint = ReferencePoint + perp;

			return new RaySegment(
				ToProjected2DFromInternalPoint(offsetReferencePoint), b, IsReferenceAtStart);
		}

		/// <summary>
		/// Both branches reduce to (station − reference station) / scale, the inverse of
		/// GetStation. With the reference at the end, station 800 m against a reference of 1000 m
		/// at scale 1 gives −200 m.
		/// </summary>
		public Length GetDistanceFromStart(Length station)
		{
			if (IsReferenceAtStart)
			{
				return ((station - StationAtStart) * (1 / StationScaleFactor));
			}

			// reference is at end so distances are -ve
			return ((station - StationAtEnd) * (1 / StationScaleFactor));
		}

		public Projected2D GetLaybackTargetPosition(Length distanceFromStartOfSegment,
			Length laybackDistance)
		{
			// The point is found along the ray from the reference, then handed to the shared
			// layback calculation with the ray's bearing.
			Point point = ReferencePoint + b * ToInternalDistance(distanceFromStartOfSegment);

			return SegmentTrackingData.GetLaybackTargetPosition(
				ToProjected2DFromInternalPoint(point),
				laybackDistance, b.GetBearing());
		}

	}
}
