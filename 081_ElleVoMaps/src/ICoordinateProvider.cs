/*
 * Pairs a uniquely named item with the projected 2D coordinates that describe it.
 */
using System.Collections.Generic;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Interfaces;

namespace ElleVo.Maps
{
    public interface ICoordinateProvider
    {
        IUniqueName Item { get; }
        IEnumerable<Projected2D> Coordinates { get; }
    }
}
