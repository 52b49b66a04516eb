// Stand-in for CronExpressionDescriptor's ExpressionDescriptor: describes a 5-field (minute hour day month weekday) or 6-field (seconds first) cron expression in English.
using System;
using System.Globalization;
using System.Linq;

namespace CronExpressionDescriptor
{
    /// <summary>
    /// Turns a 5- or 6-field cron expression into English: a 5-field one gets a leading "0" seconds
    /// field, then the time, day, weekday and month parts are joined with commas. Unlike the
    /// library, seven fields (with a year) and the L, W and # characters throw FormatException, and
    /// "* * * * *" becomes "0 * * * * *", which gives "at second 0" where the library gives "Every
    /// minute".
    /// </summary>
    public static class ExpressionDescriptor
    {
        private static readonly string[] Months = CultureInfo.InvariantCulture.DateTimeFormat.MonthNames;
        private static readonly string[] Days = CultureInfo.InvariantCulture.DateTimeFormat.DayNames;

        /// <summary>Describes the expression; throws FormatException when it is not a cron expression.</summary>
        public static string GetDescription(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
                throw new FormatException("Cron expression is empty");
            var fields = expression.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (fields.Length == 5)
                fields = new[] { "0" }.Concat(fields).ToArray();
            if (fields.Length != 6)
                throw new FormatException("Cron expression must have 5 or 6 fields: " + expression);

            string time;
            if (IsNumber(fields[0]) && IsNumber(fields[1]) && IsNumber(fields[2]))
            {
                var t = new TimeSpan(Number(fields[2], 0, 23), Number(fields[1], 0, 59), Number(fields[0], 0, 59));
                time = "At " + (t.Seconds == 0 ? t.ToString(@"hh\:mm") : t.ToString(@"hh\:mm\:ss"));
            }
            else
            {
                time = string.Join(", ", new[]
                {
                    Part(fields[0], "second", 0, 59, null),
                    Part(fields[1], "minute", 0, 59, null),
                    Part(fields[2], "hour", 0, 23, null)
                }.Where(p => p != null));
                if (time.Length == 0)
                    time = "Every second";
            }

            var day = Part(fields[3], "day of the month", 1, 31, null);
            var month = Part(fields[4], "month", 1, 12, i => Months[i - 1]);
            var weekday = Part(fields[5], "day of the week", 0, 7, i => Days[i % 7]);
            return string.Join(", ", new[] { time, day, weekday, month }.Where(p => p != null));
        }

        private static bool IsNumber(string field) => field.All(char.IsDigit);

        private static int Number(string text, int min, int max)
        {
            if (!int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out int value) || value < min || value > max)
                throw new FormatException($"'{text}' is not a value from {min} to {max}");
            return value;
        }

        // null for "*" (every value: nothing to add)
        private static string Part(string field, string unit, int min, int max, Func<int, string> name)
        {
            if (field == "*" || field == "?")
                return null;
            Func<string, string> value = s => name != null ? name(Number(s, min, max)) : Number(s, min, max).ToString(CultureInfo.InvariantCulture);
            var items = field.Split(',').Select(item =>
            {
                var step = item.Split('/');
                if (step.Length > 2)
                    throw new FormatException("Invalid step: " + item);
                var range = step[0].Split('-');
                string text;
                if (step[0] == "*")
                    text = null;
                else if (range.Length == 2)
                    text = $"{value(range[0])} through {value(range[1])}";
                else if (range.Length == 1)
                    text = value(range[0]);
                else
                    throw new FormatException("Invalid range: " + item);
                if (step.Length == 2)
                    return $"every {Number(step[1], 1, max + 1)} {unit}s" + (text != null ? " from " + text : string.Empty);
                return text;
            }).ToList();
            if (items.Count == 1 && items[0].StartsWith("every", StringComparison.Ordinal))
                return items[0];
            return (name != null ? "only " : "at " + unit + " ") + string.Join(", ", items);
        }
    }
}
