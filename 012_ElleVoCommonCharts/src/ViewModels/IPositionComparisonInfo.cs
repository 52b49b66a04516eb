/*
 * A latitude and longitude position with its range and bearing, given as unit types and as
 * doubles, plus a priority index.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IPositionComparisonInfo
    {
        Latitude Latitude { get; }
        Longitude Longitude { get; }
        Length Range { get; }
        Angle Bearing { get; }

        double RangeValue { get; }
        double BearingValue { get; }
        int PriorityIndex { get; }
    }
}
