/*
 * A route-fitting node with settable timestamp and station, fixed position, elevation, payout and
 * CRS code, and comparable with other nodes.
 */
using System;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Routes
{
    public interface IRouteFitNode : IComparable<IRouteFitNode>
    {
        DateTime Timestamp { get; set; }
        Length Station { get; set; }
        Latitude Lat { get; }
        Longitude Lon { get; }
        Length Elevation { get; }
        Length Payout { get; }
        int CrsCode { get; }
    }
}
