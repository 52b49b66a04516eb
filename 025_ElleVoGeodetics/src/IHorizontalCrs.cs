/*
 * Declares the identity and kind flags of a horizontal CRS, a factory for coordinates, and a
 * removal check whose Removing event carries CancelEventArgs so handlers can cancel.
 */
using ElleVo.Common.Coordinates;
using ElleVo.Common.Events;
using System;

namespace ElleVo.Geodetics
{
    public interface IHorizontalCrs
    {
        int CrsCode { get; }
        string CrsKind { get; }
        string CrsName { get; }
        int Geog2DCrsCode { get; }
        string Geog2DCrsName { get; }
        CrsDescription CrsDescription { get; }
        CrsDescription Geog2DCrsDescription { get; }

        bool IsGeocentric { get; }
        bool IsGeographic2D { get; }
        bool IsProjcted2D { get; }


        /// <summary>
        /// z is nullable, so callers may omit a third value.
        /// </summary>
        Coordinate ToCoordinate(double x, double y, double? z);

        bool CanRemove(TraceData traceData);
        event EventHandler<CancelEventArgs<TraceData>> Removing;
        event EventHandler<EventArgs> Removed;
    }
}
