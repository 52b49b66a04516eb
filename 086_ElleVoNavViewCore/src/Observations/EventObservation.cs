/*
 * Records an event at a geographic position together with a station length and a count. It can
 * also interpolate linearly between two such events to estimate them at a chosen time.
 */
using System;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations
{
    public class EventObservation : Observation
    {
        public EventObservation(TimeSpan systemTime, Geographic2D position, Length station, int count)
            : base(systemTime)
        {
            Position = position;
            Station = station;
            Count = count;
        }

        public Geographic2D Position { get; }
        public Length Station { get; }
        public int Count { get; }

        /// <summary>
        /// The weight w is the fraction of the span from this observation to nextObs at which time
        /// falls, and values outside 0 to 1 extrapolate. Example: stamps of 10 s and 20 s with a
        /// time of 15 s give w = 0.5, so counts 4 and 8 give 6. The result keeps this observation's
        /// CRS code.
        /// </summary>
        public EventObservation Lerp(EventObservation nextObs, TimeSpan time)
        {
            // The cast to double keeps the tick ratio from being truncated by integer division.
            // Equal stamps give a weight of zero.
            var spanTicks = nextObs.SystemTime.Ticks - SystemTime.Ticks;
            var w = spanTicks == 0 ? 0.0 : (double)(time.Ticks - SystemTime.Ticks) / spanTicks;
            var deltaLat = nextObs.Position.Lat - Position.Lat;
            var lat = Position.Lat.Add(deltaLat * w);
            var deltaLon = nextObs.Position.Lon - Position.Lon;
            var lon = Position.Lon.Add(deltaLon * w);
            var position = new Geographic2D(lat, lon, Position.CrsCode);
            var deltaStation = nextObs.Station - Station;
            var station = Station.Add(deltaStation * w);
            var deltaCount = nextObs.Count - Count;
            var count = Count + deltaCount * w;
            // The cast truncates the interpolated count toward zero; for example, 6.9 becomes 6.
            return new EventObservation(time, position, station, (int)count);
        }
    }
}
