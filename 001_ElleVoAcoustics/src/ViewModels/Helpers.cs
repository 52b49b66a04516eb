/*
 * Extension methods that turn the Y axis choice into the binding path and the axis title shared by
 * the profile chart series.
 */
using ElleVo.Common.Units;

namespace ElleVo.Acoustics.ViewModels
{
    internal static class Helpers
    {
        /// <summary>
        /// Elevation binds to "Height" and Pressure binds to "Pressure". Any other value throws.
        /// </summary>
        public static string YPath(this YAxisOption option)
        {
            switch (option)
            {
                case YAxisOption.Elevation: return "Height";
                case YAxisOption.Pressure: return "Pressure";
                default: throw new System.ArgumentOutOfRangeException(nameof(option), option, null);
            }
        }

        /// <summary>
        /// Each title embeds the current display unit for that quantity. Unknown options throw, as
        /// YPath does.
        /// </summary>
        public static string YAxisTitle(this YAxisOption option)
        {
            switch (option)
            {
                case YAxisOption.Elevation: return "Elevation (" + Length.DisplayElevationUnit.Symbol + ")";
                case YAxisOption.Pressure: return $"Pressure ({PressurePreferences.DisplayPressureUoM})";
                default: throw new System.ArgumentOutOfRangeException(nameof(option), option, null);
            }
        }
    }
}
