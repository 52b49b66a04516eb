/*
 * Queries a single DTM and passes its valid elevations through. An invalid result, or any
 * exception (which is traced), becomes Length.Invalid.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Diagnostics;

namespace ElleVo.NavViewCore.DTM
{
	public class DtmQueryElevationSingleSource : IDtmQueryElevationStrategy
	{
		private readonly IQueryableDtm dtm;

		public DtmQueryElevationSingleSource(IQueryableDtm dtm)
		{
			this.dtm = dtm;
		}

		public Length QueryElevation(Projected2D queryPosition)
		{
			try
			{
				Length elevation = dtm.QueryElevation(queryPosition);
				if (elevation.IsValid)
					return elevation;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.GetBaseException().Message);
			}

			return Length.Invalid;
		}

		public Length QueryElevation(Geographic2D queryPosition)
		{
			try
			{
				Length elevation = dtm.QueryElevation(queryPosition);
				if (elevation.IsValid)
					return elevation;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.GetBaseException().Message);
			}

			return Length.Invalid;
		}

		/// <summary>
		/// dtmUsed is set before the query, so it names the wrapped DTM even when Length.Invalid is
		/// returned. The best-source strategy returns null in that case instead.
		/// </summary>
		public Length QueryElevation(Geographic2D queryPosition, out IQueryableDtm? dtmUsed)
		{
			dtmUsed = dtm;
			try
			{
				Length elevation = dtm.QueryElevation(queryPosition);
				if (elevation.IsValid)
					return elevation;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.GetBaseException().Message);
			}

			return Length.Invalid;
		}
	}
}
