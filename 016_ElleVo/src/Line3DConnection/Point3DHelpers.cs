/*
 * Converts 3D points to and from text for XML storage. The defaults of both methods use a newline
 * separator, so ConvertToString output can be read back by Parse.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Media.Media3D;

namespace ElleVo.Line3DConnection
{
    internal static class Point3DHelpers
    {
        public static string ConvertToString(this IReadOnlyCollection<Point3D> points)
        {
            // A fresh NumberFormatInfo gives a culture-independent format with three decimals, so
            // stored text does not depend on the user's locale.
            var format = new NumberFormatInfo() { NumberDecimalDigits = 3 };
            var separator = '\n';
            return ConvertToString(points, format, separator);
        }

        public static string ConvertToString(this IReadOnlyCollection<Point3D> points, NumberFormatInfo format, char separator)
        {
            // An empty collection gives an empty string, which Parse turns back into an empty
            // list.
            if (points.Count == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();

            var i = 0;
            foreach (Point3D point in points)
            {
                builder.Append(((IFormattable)point).ToString("f", format));

                // The separator goes between points only, never after the last one.
                if (i != points.Count - 1)
                {
                    builder.Append(separator);
                }

                i++;
            }

            return builder.ToString();
        }

        public static List<Point3D> Parse(string source, char separator = '\n')
        {
            // A null source throws here on Length, so callers check for null or empty first, as
            // FromXElement does.
            if (source.Length == 0)
            {
                return new List<Point3D>();
            }

            var these = source.Split(separator);
           
            var points = new List<Point3D>(these.Length);

            foreach (var add in these)
            {
                // Point3D.Parse reads each piece with invariant culture, and any piece it cannot
                // read makes the whole call throw.
                points.Add(Point3D.Parse(add));
            }

            return points;
        }
    }
}
