/*
 * Applies a NADCON latitude and longitude grid-shift file pair to geographic 2D coordinates,
 * loading both files lazily on first use. Forward converts a position to fractional grid indices,
 * gets shifts in arc-seconds from LocalGridTransformation and applies them. Reverse finds the
 * source position by calling the same private Forward repeatedly and correcting its guess. A
 * failed load or a point outside the grid bounds makes Reverse return Geographic2D.Invalid.
 */
using System;
using System.Windows;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using ElleVo.EPSGModel;
using ElleVo.Common.MatPack;
using ElleVo.Common.Extensions;

namespace ElleVo.Geodetics.Transforms
{
	public class NadCon : CoordinateOperationMethod
	{
		#region Private Fields

		/// <summary>
		/// Tolerance is in degrees and is compared against the Reverse residuals. MaxIterations
		/// caps that loop at 11 forward evaluations.
		/// </summary>
		private const double Tolerance = 5e-10;
		private const int MaxIterations = 10;

		private readonly string latFileName;
		private readonly string lonFileName;

		private NadConGridShift nadConGrid;
		private LocalGridTransformation transform;

		private bool isInitialized;

		#endregion

		public NadCon(epsg_coordoperationmethod epsgCoordOpMethod, CoordinateOperation coordOperation)
			: base(epsgCoordOpMethod, coordOperation)
		{
			coord_op_method_code = (int)EpsgMethodCode.NADCON;

			latFileName = ParameterList[0].param_value_file_ref;
			lonFileName = ParameterList[1].param_value_file_ref;
		}

		/// <summary>
		/// These read the loaded grid, which only a successful Init sets.
		/// </summary>
		public double LatitudeMin => nadConGrid.LatMin;

		public double LatitudeMax => nadConGrid.LatMax;

		public double LongitudeMin => nadConGrid.LonMin;

		public double LongitudeMax => nadConGrid.LonMax;

		public override bool IsValid()
		{
			var latFile = AncillaryFileHelper.FindFile(latFileName);
			var lonFile = AncillaryFileHelper.FindFile(lonFileName);

			return latFile != null && lonFile != null;
		}

		public override bool Init()
		{
			if (isInitialized) return true;

			if (IsValid())
			{
				var latFileInfo = AncillaryFileHelper.FindFile(latFileName);
				var lonFileInfo = AncillaryFileHelper.FindFile(lonFileName);

				if (latFileInfo != null && lonFileInfo != null)
				{
					try
					{
						nadConGrid = NadConGridShiftFactor.LoadGridShift(latFileInfo.FullName, lonFileInfo.FullName);
						transform = new LocalGridTransformation(nadConGrid);

						isInitialized = true;
					}
					catch (Exception)
					{
					}
				}
			}

			return isInitialized;
		}

		public override Coordinate Forward(Coordinate value)
		{
			if (!isInitialized && !Init())
				return Geographic2D.Invalid;

			var geo = value as Geographic2D;

			var lat = geo.Lat.DecimalDegrees;
			var lon = geo.Lon.DecimalDegrees;

			// Positive longitudes are moved into the negative range before the bounds check; for
			// example, 10° becomes −350°.
			if (lon > 0)
				lon -= 360;

			var fwdPoint = Forward(lon, lat);

			return new Geographic2D(Latitude.FromDegrees(fwdPoint.Y), Longitude.Normalize(fwdPoint.X));
		}

		private Point Forward(double lon, double lat)
		{
			// Returns a NaN point outside the grid bounds instead of extrapolating.
			if (lon < nadConGrid.LonMin || lon > nadConGrid.LonMax || lat < nadConGrid.LatMin || lat > nadConGrid.LatMax)
				return new Point(double.NaN, double.NaN);

			// These are fractional grid indices: with LonMin −131, LonDelta 0.25 and lon −120.5, x
			// is 42.
			var x = (lon - nadConGrid.LonMin) / nadConGrid.LonDelta;
			var y = (lat - nadConGrid.LatMin) / nadConGrid.LatDelta;

			var result = transform.Transform(x, y);

			return new Point(lon - result.X / 3600.0, lat + result.Y / 3600.0);
		}

		public override Coordinate Reverse(Coordinate value)
		{
			if (!isInitialized && !Init())
				return Geographic2D.Invalid;

			var geo = value as Geographic2D;

			var lat = geo.Lat.DecimalDegrees;
			var lon = geo.Lon.DecimalDegrees;

			if (lon > 0)
				lon -= 360;

			// Starts from the target position as the guess and subtracts the forward residual each
			// round, correcting each axis only while its residual exceeds Tolerance. The guess
			// that is returned is the one whose forward image met Tolerance on both axes.
			var latOut = lat;
			var lonOut = lon;

			var count = 0;
			do
			{
				var currFwdPoint = Forward(lonOut, latOut);
				if (!currFwdPoint.IsValid())
					return Geographic2D.Invalid;

				var deltaLon = currFwdPoint.X - lon;
				var deltaLat = currFwdPoint.Y - lat;

				if (Math.Abs(deltaLon) > Tolerance)
					lonOut -= deltaLon;
				if (Math.Abs(deltaLat) > Tolerance)
					latOut -= deltaLat;

				if (Math.Abs(deltaLon) <= Tolerance && Math.Abs(deltaLat) <= Tolerance)
					return new Geographic2D(Latitude.FromDegrees(latOut), Longitude.Normalize(lonOut));
			} while (count++ < MaxIterations);

			return Geographic2D.Invalid;
		}
	}
}
