/*
 * A USBL sensor view of one WsmBeacon. Id, name, description and turnaround time are read live
 * from the beacon. The channel strings gain an "HPR" prefix when the interrogate channel is an HPR
 * channel. The sensor owns position and elevation data sources registered under the beacon's data
 * source, and Publish forwards non-null observations to them.
 */
using ElleVo.NavViewCore.Observations;
using System;
using ElleVo.Geodetics;
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;

namespace ElleVo.Acoustics.Models
{
    public class WsmUsblSensor : IUsblSensor, IUniqueName
    {
        /// <summary>
        /// This is set only in the constructor, and it is the beacon every property reads from.
        /// </summary>
        private WsmBeacon wsmBeacon;

        #region Constructor/Destructor

        /// <summary>
        /// The sstBeacon parameter is the WsmBeacon. Its DataSource must already exist when this
        /// constructor runs.
        /// </summary>
        public WsmUsblSensor(WsmBeacon sstBeacon)
        {
            wsmBeacon = sstBeacon;

            Geographic2DDataSource = Geographic2DDataSource.Create(Id,
                typeof(Geographic2DObservation).Name, () => Geodesy.Instance.Working);

            ElevationDataSource = DataSource<ElevationObservation>
                .Create(UniqueName.CreateForNamespace(Id, typeof(ElevationObservation).Name));

            sstBeacon.DataSource.AddChild(Geographic2DDataSource);
            sstBeacon.DataSource.AddChild(ElevationDataSource);
        }
        #endregion

        #region IUsblSensor Implementation

        public Guid Id
        {
            get
            {
                return wsmBeacon.Id;
            }
        }

        public string Name
        {
            get
            {
                return wsmBeacon.Name;
            }
        }

        public string Description
        {
            get
            {
                return wsmBeacon.Description;
            }
        }

        public RangerTransponderType RangerTransponderType
        {
            get { return RangerTransponderType.WSM; }
        }

        public string Code { get; set; }

        public string Alias { get; set; }

        public string InterrogateChannel
        {
            // Example: "B21" becomes "HPRB21", while tone channel "03" stays "03".
            get { return WsmBeacon.IsHprChannel(wsmBeacon.InterrogateChannel) ? "HPR" + wsmBeacon.InterrogateChannel : wsmBeacon.InterrogateChannel; }
        }

        public string ReplyChannel
        {
            // The prefix depends on the interrogate channel, not the reply channel. With
            // interrogate "B21" and reply "B21", the result is "HPRB21".
            get { return WsmBeacon.IsHprChannel(wsmBeacon.InterrogateChannel) ? "HPR" + wsmBeacon.ReplyChannel : wsmBeacon.ReplyChannel; }
        }

        public TimeSpan TurnAroundTime
        {
            get { return wsmBeacon.TurnAroundTime; }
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
