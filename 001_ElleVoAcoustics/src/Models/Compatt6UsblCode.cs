/*
 * Presents a Compatt6 beacon as a USBL sensor, reading name, code and transponder type through
 * from the beacon and deriving its acoustic channels from the beacon address. Horizontal positions
 * and elevations go to two separate data sources, both registered as children of the beacon's data
 * source, and each Publish overload drops nulls.
 */
using ElleVo.Acoustics.Interfaces;
using ElleVo.Common.Helpers;
using ElleVo.Common.Interfaces;
using ElleVo.Geodetics;
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.Acoustics.Models
{
    public class Compatt6UsblCode   : IUsblSensor, IUniqueName
    {
        readonly Compatt6 compatt6;

        public Compatt6UsblCode(Compatt6 compatt6)
        {
            this.compatt6 = compatt6;

            // The working geodesy is passed as a delegate rather than a value, so the data source
            // reads it when it calls the delegate, not once at construction.
            Geographic2DDataSource = Geographic2DDataSource.Create(this.Id,
                                                                   typeof(Geographic2DObservation).Name,
                                                                   () => Geodesy.Instance.Working);

            ElevationDataSource = DataSource<ElevationObservation>.Create(UniqueName.CreateForNamespace(this.Id, typeof(ElevationObservation).Name));

            compatt6.DataSource.AddChild(Geographic2DDataSource);
            compatt6.DataSource.AddChild(ElevationDataSource);
        }

        public Guid Id => compatt6.Id;
        public string Name => compatt6.Name;

        public string Description => compatt6.Description;
        public RangerTransponderType RangerTransponderType => compatt6.RangerTransponderType;

        public string Code => compatt6.Address;

        public string Alias { get; set; }

        public string InterrogateChannel => "IIS " + compatt6.Address;

        public string ReplyChannel => GetCRS(compatt6.Address);

        static TimeSpan TAT = TimeSpan.FromMilliseconds(320);
        public TimeSpan TurnAroundTime => TAT;

        public Geographic2DDataSource Geographic2DDataSource { get; private set; }
        public DataSource<ElevationObservation> ElevationDataSource { get; private set; }

        public void Publish(Geographic2DObservation observation)
        {
            if (observation is not null)
            {
                Geographic2DDataSource.Publish(observation);
            }
        }

        public void Publish(ElevationObservation observation)
        {
            if (observation is not null)
            {
                ElevationDataSource.Publish(observation);
            }
        }

        /// <summary>
        /// Rounds the numeric address down to its hundred with integer division: "1234" gives 1200
        /// and so "CRS 1200", and "56" gives "CRS 0"; an address that does not parse as an int
        /// gives an empty string.
        /// </summary>
        private static string GetCRS(string address)
        {
            if (!int.TryParse(address, out int ai))
            {
                return string.Empty;
            }

            int loi = (ai / 100) * 100;

            return string.Format("CRS {0}", loi);
        }
    }
}
