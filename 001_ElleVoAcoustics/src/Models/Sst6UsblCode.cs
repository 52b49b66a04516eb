/*
 * A USBL sensor view of one Sst6Beacon. Id, name, description, channels and turnaround time are
 * read live from the beacon on every access. The sensor owns two data sources, one for position
 * and one for elevation, and registers both as children of the beacon's data source. Publish
 * forwards non-null observations to them.
 */
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.Acoustics.Models
{
    public class Sst6UsblCode : IUsblSensor, IUniqueName
    {
        /// <summary>
        /// The beacon that supplies every delegated property, so changes to the beacon's address
        /// show up here immediately.
        /// </summary>
        private readonly Sst6Beacon sst6Beacon;

        #region Constructor/Destructor

        public Sst6UsblCode(Sst6Beacon sst6Beacon)
        {
            this.sst6Beacon = sst6Beacon;

            // The source is keyed by the beacon's Id. The working geodesy is passed as a delegate
            // rather than a value, so the data source can read it when it needs it.
            Geographic2DDataSource = Geographic2DDataSource.Create(Id,
                typeof(Geographic2DObservation).Name, () => Geodesy.Instance.Working);

            ElevationDataSource = DataSource<ElevationObservation>
                .Create(UniqueName.CreateForNamespace(Id, typeof(ElevationObservation).Name));

            // This requires the beacon's DataSource to exist already. The Sst6Beacon constructor
            // creates this object only after its base constructor has run.
            sst6Beacon.DataSource.AddChild(Geographic2DDataSource);
            sst6Beacon.DataSource.AddChild(ElevationDataSource);
        }
        #endregion

        #region IUsblSensor Implementation

        public Guid Id
        {
            get
            {
                return sst6Beacon.Id;
            }
        }

        public string Name
        {
            get
            {
                return sst6Beacon.Name;
            }
        }

        public string Description
        {
            get
            {
                return sst6Beacon.Description;
            }
        }

        public RangerTransponderType RangerTransponderType
        {
            get { return RangerTransponderType.SST; }
        }

        public string Code { get; set; }

        public string Alias { get; set; }

        public string InterrogateChannel
        {
            get { return sst6Beacon.InterrogateChannel; }
        }

        public string ReplyChannel
        {
            get { return sst6Beacon.ReplyChannel; }
        }

        public TimeSpan TurnAroundTime
        {
            get { return sst6Beacon.TurnAroundTime; }
        }

        public Geographic2DDataSource Geographic2DDataSource { get; private set; }

        public DataSource<ElevationObservation> ElevationDataSource { get; private set; }


        /// <summary>
        /// Null observations are dropped silently. The same applies to the elevation overload
        /// below.
        /// </summary>
        public void Publish(Geographic2DObservation observation)
        {
            if (observation != null)
            {
                Geographic2DDataSource.Publish(observation);
            }
        }

        public void Publish(ElevationObservation observation)
        {
            if (observation != null)
            {
                ElevationDataSource.Publish(observation);
            }
        }

        #endregion IUsblSensor Implementation

    }
}
