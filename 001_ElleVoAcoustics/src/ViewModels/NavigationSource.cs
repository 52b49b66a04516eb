/*
 * Defines the y-axis choice and the field types. Empty and Unknown come last, which leaves the
 * data fields at ordinals 0 to 6.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;
using static ElleVo.Acoustics.ViewModels.FieldTypes;

namespace ElleVo.Acoustics.ViewModels
{
    public enum YAxisOption
    {
        Elevation,

        Pressure
    }

    public enum FieldTypes
    {
        Depth,

        SoundVelocity,

        Temperature,

        Salinity,

        Pressure,

        Conductivity,

        Density,

        Empty,

        Unknown
    }
}
