/*
 * Decodes DRU sentences into depth observations. The constructor registers three child sources
 * under the strategy's DataSource. IsMatch picks sentences by their first field. Decode parses the
 * fields into an NmeaDru, publishes depth when valid, always publishes a status flag, then resets
 * the stale-data monitor and notifies listeners.
 */
namespace ElleVo.IO.NmeaInput.Models
{
    #region

    using System;
    using Common.Interfaces;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;

    #endregion

    /// <summary>The nmea depth under keel strategy.</summary>
    public class NmeaDruStrategy : NmeaStrategy
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="NmeaDruStrategy"/> class.</summary>
        /// <param name="parent">The factory.</param>
        public NmeaDruStrategy(IUniqueName parent) : base(parent, "DRU", typeof(NmeaDru))
        {
            ElevationDataSource = DataSource.AddChild<ElevationObservation>("Elevation");
            StatusDataSource = DataSource.AddChild<BooleanObservation>("Status");
            DistanceDataSource = DataSource.AddChild<DistanceObservation>("Distance");
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>Gets the depth data source.</summary>
        public DataSource<ElevationObservation> ElevationDataSource { get; }

        /// <summary>
        /// Gets one observation per decoded sentence holding its IsDataValid flag, so listeners see
        /// false as well as true.
        /// </summary>
        public DataSource<BooleanObservation> StatusDataSource { get; }

        public DataSource<DistanceObservation> DistanceDataSource { get; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>The is match.</summary>
        /// <param name="fields">The fields.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsMatch(string[] fields)
        {
            // Only the end of the first field is compared, so any prefix before DRU matches;
            // fields must have at least one element or the indexing throws.
            return fields[0].EndsWith("DRU");
        }

        /// <summary>The decode.</summary>
        /// <param name="systemTime"></param>
        /// <param name="split">The split.</param>
        /// <param name="data">The data.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var dru = new NmeaDru(systemTime, split) { Latency = Latency, Data = data };
            if (dru.IsDataValid)
            {
                if (dru.Depth.IsValid)
                {
                    // Both depth sources are fed only when the whole sentence and the depth value
                    // are valid; elevation gets the inverted depth, distance the depth as parsed.
                    ElevationDataSource.Publish(new ElevationObservation(dru.ActualSystemTime, dru.Depth.Inverse()));
                    DistanceDataSource.Publish(new DistanceObservation(dru.ActualSystemTime, dru.Depth));
                }
            }

            // Sits outside the validity checks, so an invalid sentence still publishes false here
            // and still counts as fresh data for the monitor.
            StatusDataSource.Publish(new BooleanObservation(dru.ActualSystemTime, dru.IsDataValid));
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(dru);
            return true;
        }

        #endregion Public Methods
    }
}
