/*
 * Turns a Binary11Status flags value into readable text, one line per set flag. Flags are tested
 * in a fixed order: horizontal position and velocity, then heave and vertical velocity, then roll
 * and pitch, then heading. Within each subsystem, reduced performance comes before invalid data.
 * Because AppendLine is used, a non-empty result ends with a newline. A value with none of these
 * flags set gives an empty string.
 */
using System.Text;

namespace ElleVo.IO.Kongsberg.Seapath.Models
{
    static class Extensions
    {
        public static string ToFormattedString(this Binary11Status value)
        {
            var sb = new StringBuilder();
            if (value.HasFlag(Binary11Status.ReducedHorizontalPositionAndVelocityPerformance))
            {
                sb.AppendLine("Reduced Horizontal Position And velocity Performance.");
            }

            if (value.HasFlag(Binary11Status.InvalidHorizontalPositionAndVelocityData))
            {
                sb.AppendLine("Invalid horizontal position and velocity data.");
            }

            if (value.HasFlag(Binary11Status.ReducedHeaveAndVerticalVelocityPerformance))
            {
                sb.AppendLine("Reduced heave and vertical velocity performance.");
            }

            if (value.HasFlag(Binary11Status.InvalidHeaveAndVerticalVelocityData))
            {
                sb.AppendLine("Invalid heave and vertical velocity data.");
            }

            if (value.HasFlag(Binary11Status.ReducedRollAndPitchPerformance))
            {
                sb.AppendLine("Reduced roll and pitch performance.");
            }

            if (value.HasFlag(Binary11Status.InvalidRollAndPitchData))
            {
                sb.AppendLine("Invalid roll and pitch data.");
            }

            if (value.HasFlag(Binary11Status.ReducedHeadingPerformance))
            {
                sb.AppendLine("Reduced heading performance.");
            }

            if (value.HasFlag(Binary11Status.InvalidHeadingData))
            {
                sb.AppendLine("Invalid heading data.");
            }

            return sb.ToString();
        }
    }
}
