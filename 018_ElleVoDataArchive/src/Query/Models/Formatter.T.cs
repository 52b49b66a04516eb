/*
 * Both PerformQuery overloads clear the previous results, then fill Observations through the typed
 * Provider. PerformStatQuery instead collects one roll-up observation per data service. The static
 * GetNext, GetPrevious and Ratio helpers search and weight the time-ordered list for the
 * interpolators of derived formatters. The Format methods store their output in
 * MostRecentFormattedObservation before returning it. AddObservations merges another formatter's
 * lists of the same type into this one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using ElleVo.DataArchive.DataAccess;
using ElleVo.DataArchive.DataModels;
using ElleVo.DataArchive.Interfaces;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.DataArchive.Query.Models
{
    /// <summary>
    /// A formatter of one observation kind: T is the core observation, T1 the database row it is
    /// stored as. Queries fill Observations; rows are then interpolated at the output times and
    /// formatted by the derived Basic/Multi formatters.
    /// </summary>
    public abstract class Formatter<T, T1> : Formatter
        where T : Observation
        where T1 : BaseObs
    {
        protected Formatter(QueryDataSourceProvider<T> provider, bool headerIsFullPath = false) : base(provider, headerIsFullPath)
        {
        }

        protected Formatter(Formatter<T, T1> other) : base(other)
        {
        }

        protected Formatter(XElement element) : base(element)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException if the base's DataProvider is not a provider of T.
        /// </summary>
        public QueryDataSourceProvider<T> Provider => (QueryDataSourceProvider<T>)DataProvider;

        /// <summary>The queried observations, in time order.</summary>
        public List<T> Observations { get; protected set; } = new List<T>();

        /// <summary>The observations behind each formatted row, in row order.</summary>
        public List<T> InterpolatedObsevations { get; } = new List<T>();

        protected abstract ObservationInterpolation<T> Interpolator { get; }

        public override bool HasObservations => Observations != null && Observations.Any();

        public override List<TimeSpan> TimeStamps => Observations?.Select(s => s.SystemTime).ToList() ?? new List<TimeSpan>();

        protected abstract void FormatData(IList<T> observations);

        protected abstract IEnumerable<string> FormatData(IList<T> observations, TimeSpan time);

        protected abstract IEnumerable<string> FormatObservation(T observation);

        /// <summary>
        /// Index of the first observation at or after the time (the last one when none is).
        /// </summary>
        public static int GetNext(TimeSpan systemTime, IList<T> observations)
        {
            // Binary search over observations sorted by SystemTime. With times 0, 10 and 20 s and
            // a query of 15 s: low 0, high 2, mid 1 (10 < 15), so low becomes 2 and the result is
            // 2. An empty list returns 0, so callers must check for emptiness first.
            int low = 0, high = observations.Count - 1;
            while (low < high)
            {
                int mid = (low + high) / 2;
                if (observations[mid].SystemTime < systemTime)
                    low = mid + 1;
                else
                    high = mid;
            }
            return low;
        }

        /// <summary>The observation before index next, or null at the start.</summary>
        public static T GetPrevious(int next, IList<T> observations)
        {
            // The next index is 0 only at the start of the list, which gives null.
            return next > 0 ? observations[next - 1] : null;
        }

        /// <summary>Fraction of the way from left to right at the time, e.g. 0.25 at 15 s of a 60 s gap.</summary>
        protected static double Ratio(TimeSpan systemTime, T left, T right)
        {
            return (systemTime - left.SystemTime).TotalSeconds / (right.SystemTime - left.SystemTime).TotalSeconds;
        }

        public override async Task<bool> PerformQuery(IQueryableDatabaseService archiveDatabaseService, DateTime startTimeUtc, DateTime endTimeUtc, TimeSpan? minInterval, IProgress<string> progress, CancellationToken cancellationToken)
        {
            progress?.Report($"Querying {Name}");
            // Earlier results are dropped before the query, so rows from two runs never mix.
            ClearObservations();
            InterpolatedObsevations.Clear();
            // minInterval goes straight to the provider.
            Observations = await Provider.PerformQuery<T1>(archiveDatabaseService, startTimeUtc, endTimeUtc, minInterval);
            return HasObservations;
        }

        public override async Task<bool> PerformQuery(IQueryableDataService dataService, Session session, IProgress<string> progress, CancellationToken cancellationToken)
        {
            progress?.Report($"Querying {Name}");
            ClearObservations();
            InterpolatedObsevations.Clear();
            var result = await Provider.PerformQuery<T1>(dataService, session);
            Observations = result.Observations;
            return HasObservations;
        }

        public override async Task<bool> PerformStatQuery(IQueryableDatabaseService archiveDatabaseService, DateTime startTimeUtc, DateTime endTimeUtc, IProgress<string> progress, CancellationToken cancellationToken)
        {
            progress?.Report($"Querying {StatOption} of {Name}");
            // The filter asks each data service for a single StatOption roll-up over the whole
            // time range, not per-row observations.
            var filter = new ObservationFilterDefinition
            {
                DataSourceGuid = DataProvider.DataSourceId,
                StartTime = startTimeUtc,
                EndTime = endTimeUtc,
                FilterByTime = true,
                AsTracking = false,
                OutputType = StatOption
            };
            var rollUps = new List<T>();
            // A roll-up that is null or has a zero count is skipped, so Observations holds at most
            // one observation per data service.
            foreach (var dataService in archiveDatabaseService.CreateDataServices(startTimeUtc, endTimeUtc))
            {
                var rollUp = await dataService.GetRollupValueAsync<T1>(filter);
                if (rollUp?.Obs != null && rollUp.Count > 0)
                {
                    rollUps.Add((T)rollUp.Obs.GetCoreObs());
                }
                // Each service is disposed once its roll-up has been read.
                dataService.Dispose();
            }
            Observations = rollUps;
            return HasObservations;
        }

        public override IEnumerable<string> FormatDataAtTime(TimeSpan time)
        {
            // A null list is formatted as empty. ToList materialises the strings so the stored
            // value is not re-evaluated.
            MostRecentFormattedObservation = FormatData(Observations ?? new List<T>(), time).ToList();
            return MostRecentFormattedObservation;
        }

        public override IEnumerable<string> FormatFirstObservation()
        {
            // On an empty list FirstOrDefault passes null to FormatObservation.
            MostRecentFormattedObservation = FormatObservation(Observations?.FirstOrDefault()).ToList();
            return MostRecentFormattedObservation;
        }

        public override IEnumerable<string> FormatStatObservations()
        {
            // After PerformStatQuery, Observations holds only roll-ups, so the first roll-up is
            // formatted.
            return FormatFirstObservation();
        }

        public override void AddObservations(Formatter other)
        {
            // Formatters of any other type are ignored. The lists are appended without re-sorting,
            // so time order holds only when the other's observations come later.
            if (other is Formatter<T, T1> same)
            {
                Observations.AddRange(same.Observations);
                InterpolatedObsevations.AddRange(same.InterpolatedObsevations);
            }
        }
    }
}
