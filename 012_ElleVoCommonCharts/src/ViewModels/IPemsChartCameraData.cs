/*
 * A named item with X and Y lengths plus Orientation, Fov and Range as unit types.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.Common.Charts.ViewModels
{
    public interface IPemsChartCameraData
    {
        string Name { get; }
        Length X { get; }
        Length Y { get; }
        Angle Orientation { get; }
        Angle Fov { get; }
        Length Range { get; }
    }
}
