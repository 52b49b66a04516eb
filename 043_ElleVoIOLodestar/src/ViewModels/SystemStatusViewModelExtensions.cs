/*
 * Helpers for status views. They provide nullable comparisons built on Nullable.Compare and
 * Nullable.Equals, and text formatters for angles, lengths and time spans; the nullable formatter
 * overloads print "--" for a missing value.
 */
using System;
using System.Text;
using ElleVo.Common.Units;

namespace ElleVo.IO.Lodestar.ViewModels
{
    internal static class SystemStatusViewModelExtensions
    {
        public static bool IsLessThan<T>(this T? t, T? other) where T : struct
        {
            // Nullable.Compare ranks null below any value and treats two nulls as equal, so null
            // IsLessThan 5 is true and null IsLessThan null is false.
            return Nullable.Compare(t, other) < 0;
        }

        public static bool IsGreaterThan<T>(this T? t, T? other) where T : struct
        {
            return Nullable.Compare(t, other) > 0;
        }

        public static bool IsEqualTo<T>(this T? t, T? other) where T : struct
        {
            return Nullable.Equals(t, other);
        }

        public static string ToPrettyAngleString(this Angle value)
        {
            var sb = new StringBuilder();
            if (value.Degrees != 0)
                sb.Append($"{value.Degrees:D2}°");
            if (value.Minutes != 0)
                sb.Append($" {value.Minutes:D2}'");
            if (value.Seconds != 0.0)
                sb.Append($" {value.Seconds:00.########}\"");
            // The degree, minute and second text, which leaves out zero parts, is returned only
            // for an invalid angle; a valid angle uses ToDisplayAngleString instead.
            return value.IsValid ? value.ToDisplayAngleString() : sb.ToString();
        }

        public static string ToPrettyAngleString(this Angle? value)
        {
            return value != null ? value.Value.ToPrettyAngleString() : "--";
        }

        public static string ToPrettyDistanceString(this Length value)
        {
            // Shows up to five decimals with trailing zeros dropped: 1.5 metres gives "1.5 m" and
            // 2 metres gives "2 m".
            return value.Metres.ToString("0.##### m");
        }

        public static string ToPrettyAngleString(this Length? value)
        {
            return value != null ? value.Value.ToPrettyDistanceString() : "--";
        }

        public static string ToPrettyAgeString(this TimeSpan value)
        {
            // Uses TotalSeconds, so whole minutes fold in: 1 minute 30 seconds gives "90.0s".
            return string.Format("{0:F1}s", value.TotalSeconds);
        }

        public static string ToPrettyAgeString(this TimeSpan? value)
        {
            return value != null ? value.Value.ToPrettyAgeString() : "--";
        }
    }
}
