using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace ElleVo.Common.Extensions
{
    public static class EnumerableExtensions
    {
        /// <summary>
        /// The middle value; for an even count the mean of the two middle values. NaN when the
        /// sequence is empty.
        /// </summary>
        public static double Median(this IEnumerable<double> source)
        {
            var sorted = source.OrderBy(v => v).ToList();
            var count = sorted.Count;
            if (count == 0)
            {
                return double.NaN;
            }

            var middle = count / 2;
            return count % 2 == 1 ? sorted[middle] : (sorted[middle - 1] + sorted[middle]) / 2.0;
        }

        /// <summary>
        /// The median of the values that selector takes from the items.
        /// </summary>
        public static double Median<T>(this IEnumerable<T> source, Func<T, double> selector)
        {
            return source.Select(selector).Median();
        }

        /// <summary>
        /// Sample variance (divided by n - 1). NaN for an empty sequence, 0 for a single value.
        /// </summary>
        public static double Variance(this IEnumerable<double> source)
        {
            var values = source as IList<double> ?? source.ToList();
            var count = values.Count;
            if (count == 0)
            {
                return double.NaN;
            }

            if (count == 1)
            {
                return 0.0;
            }

            var mean = values.Average();
            var sum = 0.0;
            foreach (var v in values)
            {
                var d = v - mean;
                sum += d * d;
            }

            return sum / (count - 1);
        }

        /// <summary>
        /// Sample standard deviation, the square root of Variance.
        /// </summary>
        public static double StandardDeviation(this IEnumerable<double> source)
        {
            return Math.Sqrt(source.Variance());
        }

        /// <summary>
        /// The items in ascending order, as a new sequence; the source is left as it is.
        /// </summary>
        public static IEnumerable<T> Sort<T>(this IEnumerable<T> source)
        {
            return source.OrderBy(v => v).ToList();
        }

        /// <summary>
        /// The values written in invariant culture and joined by separator, e.g. 1,2,3 for the
        /// default separator; an empty sequence gives an empty string.
        /// </summary>
        public static string ToCsvString<T>(this IEnumerable<T> source, string separator = ",")
        {
            return string.Join(separator, source.Select(value => Convert.ToString(value, CultureInfo.InvariantCulture)));
        }
    }
}
