/*
 * Caches elevation lookups for a moving position and queries the best-source strategy again only
 * when the position has moved more than PositionChangeThreshold. The synchronous and asynchronous
 * paths share the cached position and result. MEF exports it as non-shared, so each import gets
 * its own cache.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Threading.Tasks;

namespace ElleVo.NavViewCore.DTM
{
	[Export]
	[PartCreationPolicy(CreationPolicy.NonShared)]
	public class QueryLocationHelper
	{
		private IDtmQueryElevationStrategy queryStrategy;

		[ImportingConstructor]
		public QueryLocationHelper(IDtmService dtmProvider)
		{
			queryStrategy = new DtmQueryElevationBestSource(dtmProvider);
		}

		private Length positionChangeThreshold = Length.Invalid;
		public Length PositionChangeThreshold
		{
			get { return this.positionChangeThreshold; }
			set { positionChangeThreshold = value; }
		}

		private Projected2D lastQueryPosition = Projected2D.Invalid;
		private Length lastQueryResult = Length.Invalid;

		public Length QueryElevation(Projected2D queryPosition)
		{
			if (ShouldDoQuery(queryPosition))
				return DoQueryElevation(queryPosition);
			return lastQueryResult;
		}

		private int queryInProgress = 0;

		public void QueryElevationAsync(Projected2D queryPosition, Action<Length> completedCallback)
		{
			// The flag is claimed atomically, so a call that arrives while a query is running is
			// dropped and its callback is never invoked. The continuation clears the flag whether
			// or not the query succeeded, and the callback runs on a thread-pool thread.
			if (ShouldDoQuery(queryPosition) && Interlocked.CompareExchange(ref queryInProgress, 1, 0) == 0)
			{
				Task.Run(() =>
				{
					DoQueryElevation(queryPosition, completedCallback);
				}).ContinueWith(_ => Interlocked.Exchange(ref queryInProgress, 0));
			}
		}

		/// <summary>
		/// An invalid threshold, or no earlier query, forces a query. For example, with a 5 m
		/// threshold a 3 m move returns the cached result.
		/// </summary>
		private bool ShouldDoQuery(Projected2D queryPosition)
		{
			return !this.positionChangeThreshold.IsValid
				|| !lastQueryPosition.IsValid
				|| queryPosition.DistanceTo(lastQueryPosition) > this.positionChangeThreshold;
		}

		private Length DoQueryElevation(Projected2D queryPosition)
		{
			Length elevation = Length.Invalid;
			try
			{
				// The position is recorded before the query, so a failed query still updates it
				// and caches Length.Invalid.
				lastQueryPosition = queryPosition;
				elevation = queryStrategy.QueryElevation(queryPosition);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine(ex.GetBaseException().Message);
			}
			lastQueryResult = elevation;
			return elevation;
		}

		private void DoQueryElevation(Projected2D queryPosition, Action<Length> completedCallback)
		{
			completedCallback(DoQueryElevation(queryPosition));
		}
	}
}
