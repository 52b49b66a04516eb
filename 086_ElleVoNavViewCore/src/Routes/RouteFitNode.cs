/*
 * Fit node ordered by station, with a settable station and timestamp.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.NavViewCore.Routes
{
    public class RouteFitNode:IRouteFitNode, IComparable<IRouteFitNode>
    {
        public static IRouteFitNode InvalidWithStation(Length station)
        {
            return new RouteFitNode()
            {
                Station = station
            };
        }


        public DateTime Timestamp { get; set; }


        public Length Station { get; set; }

        public Latitude Lat { get; }
        public Longitude Lon { get; }
        public Length Elevation { get; }
        public Length Payout { get; }
        public int CrsCode { get; }

        /// <summary>
        /// Equal stations compare as 0, so a SortedSet using this ordering keeps only the first of
        /// two nodes at the same station; null sorts below any node.
        /// </summary>
        public int CompareTo(IRouteFitNode other)
        {
            if (ReferenceEquals(this, other)) return 0;
            if (other is null) return 1;

            return Station.CompareTo(other.Station);
        }
    }
}
