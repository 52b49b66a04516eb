/*
 * Returns the elevation at a point from the first of several DTMs that yields a valid value. Each
 * query reads the provider's DTM list again, keeps only the DTMs marked used, and tries them in
 * ascending Priority order, so a lower Priority number wins. Any exception during the scan is
 * traced and turned into Length.Invalid, which is also the result when no DTM gives a value for
 * the point.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.Linq;
using System.Diagnostics;

namespace ElleVo.NavViewCore.DTM
{
	public class DtmQueryElevationBestSource : IDtmQueryElevationStrategy
	{
		private readonly IQueryableDtmProvider dtmProvider;

		public DtmQueryElevationBestSource(IQueryableDtmProvider provider)
		{
			dtmProvider = provider;
		}

		public Length QueryElevation(Projected2D queryPosition)
		{
			try
			{
				var prioritizedDtms = dtmProvider.Dtms.Where(i => i.IsUsed).OrderBy(i => i.Priority);
				foreach (IQueryableDtm dtm in prioritizedDtms)
				{
					// Only the projected overload skips DTMs that have no working-to-DTM
					// transformation.
					if (dtm.WorkingToDtmTransformation == null)
						continue;

					Length elevation = dtm.QueryElevation(queryPosition);
					if (elevation.IsValid)
						return elevation;
				}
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
				var prioritizedDtms = dtmProvider.Dtms.Where(i => i.IsUsed).OrderBy(i => i.Priority);
				foreach (IQueryableDtm dtm in prioritizedDtms)
				{
					Length elevation = dtm.QueryElevation(queryPosition);
					if (elevation.IsValid)
						return elevation;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.GetBaseException().Message);
			}

			return Length.Invalid;
		}

		/// <summary>
		/// Also reports which DTM supplied the value; dtmUsed is null whenever Length.Invalid is
		/// returned.
		/// </summary>
		public Length QueryElevation(Geographic2D queryPosition, out IQueryableDtm? dtmUsed)
		{
			try
			{
				var prioritizedDtms = dtmProvider.Dtms.Where(i => i.IsUsed).OrderBy(i => i.Priority);
				foreach (IQueryableDtm dtm in prioritizedDtms)
				{
					Length elevation = dtm.QueryElevation(queryPosition);
					if (elevation.IsValid)
					{
						dtmUsed = dtm;
						return elevation;
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.GetBaseException().Message);
			}

			dtmUsed = null;
			return Length.Invalid;
		}
	}
}
