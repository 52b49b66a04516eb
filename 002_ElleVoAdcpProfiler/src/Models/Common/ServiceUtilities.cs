/*
 * Static helpers shared by the profiler models. They cover interpolation of sorted time-tagged
 * samples with optional angle wrap-around, angle normalisation, standard deviation from running
 * sums, time-stamped folder naming and lookup, range-checked packing of time and depth, and
 * conversion of a processing profile into the stored profile shape. The folder helpers share the
 * "yyyyMMdd-HHmmss" naming, so a name made by GetUniqueFolderNameBasedOnTime can be parsed back by
 * GetTimeOfLastRecordedProfile. No method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.AdcpProfiler.Models.Primitives;
using ElleVo.Common.Time;

namespace ElleVo.AdcpProfiler.Models.Common
{
    public static class ServiceUtilities
    {
        /// <summary>
        /// Returns the value at utcTime by linear interpolation between its two neighbouring
        /// samples. The bisection relies on items being sorted by ascending UtcTime. Returns null
        /// for an empty list, when utcTime lies outside the list by maxGap or more, or when its two
        /// neighbours are more than maxGap apart.
        /// </summary>
        internal static double? GetInterpolatedValue(IReadOnlyList<TimeTaggedValue> items, DateTime utcTime, bool isAngle, TimeSpan maxGap)
        {
            if (!items.Any())
            {
                return null;
            }

            //  Return values if time falls outside of time span
            if (items.First().UtcTime > utcTime)
            {
                //  return first item only if this is within the max gap
                return (items.First().UtcTime - utcTime < maxGap) ? items.First().Value : null;
            }

            //  Return values if time falls outside of time span
            if (items.Last().UtcTime < utcTime)
            {
                //  return last item only if this is within the max gap
                return (utcTime - items.Last().UtcTime < maxGap) ? items.Last().Value : null;
            }

            //  Bisect to find the index below the indicated time
            var low = 0;
            // When the loop ends, low is the first index whose time is not earlier than utcTime;
            // the range checks above guarantee that such an index exists.
            var high = items.Count - 1;
            while (low < high)
            {
                var mid = (low + high) >> 1;
                var midItem = items[mid];
                if(utcTime < midItem.UtcTime)
                {
                    high = mid;
                }
                else if (utcTime > midItem.UtcTime)
                {
                    low = mid + 1;
                }
                else
                {
                    return midItem.Value;
                }
            }

            if(items[low].UtcTime == utcTime)
            {
                return items[low].Value;
            }

            // At this point utcTime is later than items[0] and earlier than the last item, so
            // lower is never negative, and lower and lower + 1 bracket utcTime.
            var lower = (items[low].UtcTime >= utcTime) ? low - 1 : low;
            var t1 = items[lower].UtcTime.Ticks;
            var t2 = items[lower + 1].UtcTime.Ticks;
            if (TimeSpan.FromTicks(t2 - t1) > maxGap)
            {
                return null;
            }

            var v1 = items[lower].Value;
            var v2 = items[lower + 1].Value;

            // The weights are distances in ticks, so the nearer sample gets the larger weight. For
            // t1 = 0, t2 = 10 and td = 4, t2m1 = 6 and tm1d = 4, giving 0.6 * v1 + 0.4 * v2.
            var td = utcTime.Ticks;
            var t2m1 = t2 - td;
            var tm1d = td - t1;
            // When two angles are more than 180 degrees apart, the larger one is shifted down by
            // 360 so the interpolation goes the short way round. With v1 = 350 and v2 = 10 at the
            // midpoint, (5 * -10 + 5 * 10) / 10 = 0 rather than 180.
            if (isAngle && v1 - v2 > 180)
            {
                return NormalizeAngle((t2m1 * (v1 - 360) + tm1d * v2) / (t2m1 + tm1d));
            }

            if (isAngle && v2 - v1 > 180)
            {
                return NormalizeAngle((t2m1 * v1 + tm1d * (v2 - 360)) / (t2m1 + tm1d));
            }

            return (t2m1 * v1 + tm1d * v2) / (t2m1 + tm1d);
        }

        /// <summary>
        /// The C# remainder keeps the sign of the dividend, so a negative result needs 360 added:
        /// -10 gives 350 and 370 gives 10.
        /// </summary>
        internal static double NormalizeAngle(double angle)
        {
            return (angle = angle % 360) >= 0 ? angle : angle + 360;
        }

        /// <summary>
        /// Population standard deviation from a count, a sum and a sum of squares, since sqrt(n *
        /// sum2 - sum^2) / n equals sqrt(sum2 / n - mean^2). For the values 1 and 3, n = 2, sum = 4
        /// and sum2 = 10 give sqrt(20 - 16) / 2 = 1. An n of zero yields NaN.
        /// </summary>
        internal static double StdDev(int n, double sum, double sum2)
        {
            // E(X-mu)^2 = E(X^2 - 2X.mu + mu^2)
            //           = E(X^2) - 2.mu.E(X) + mu^2.E(1)
            //           = E(X^2) - 2.mu.mu.n + mu^2n
            //           = E(X^2) - mu^2.n
            //           = sum(x.x)/n - sum(x)sum(x)/nn

            return Math.Sqrt(n * sum2 - sum * sum) / n;
        }

        /// <summary>
        /// Returns DateTime.MaxValue when the folder has no subfolders or the last name does not
        /// parse as a time stamp. A ".raw" suffix is stripped by GetFileNameWithoutExtension before
        /// parsing, and the parsed time is treated as UTC.
        /// </summary>
        internal static DateTime GetTimeOfLastRecordedProfile(string folder)
        {
            //  Assume that the folder for each profile is named according to a time stamp, we sort alphabetically
            var lastSubFolder = Directory.EnumerateDirectories(folder).OrderBy(n => n).LastOrDefault();
            if (string.IsNullOrWhiteSpace(lastSubFolder))
            {
                return DateTime.MaxValue;
            }

            var result = Path.GetFileNameWithoutExtension(lastSubFolder);
            return DateTime.TryParseExact(result, "yyyyMMdd-HHmmss", DateTimeFormatInfo.InvariantInfo, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date) ? date : DateTime.MaxValue;
        }

        public static bool DirectoryOrFileExists(string path)
        {
            return Directory.Exists(path) || File.Exists(path);
        }

        /// <summary>
        /// Only returns a path and creates nothing. When a folder or file already has the name for
        /// the current second, it steps forward one second at a time until a free name is found.
        /// </summary>
        public static string GetUniqueFolderNameBasedOnTime(string rootFolder)
        {
            var time = TimeController.UtcNow;
            while (true)
            {
                var result = Path.Combine(rootFolder, time.ToString("yyyyMMdd-HHmmss"));
                if (!DirectoryOrFileExists(result))
                {
                    return result;
                }
                time = time.AddSeconds(1);
            }
        }

        /// <summary>
        /// Packs an offset in seconds and a depth into 16-bit fields, returning null rather than
        /// truncating. The offset must be 0 to 65535 and the depth -32768 to 32767, so an offset of
        /// 70000 or a depth of -40000 gives null.
        /// </summary>
        internal static TimeDepth CompressDepthTime(long timeOffset, long depth)
        {
            if (timeOffset < 0 || timeOffset > UInt16.MaxValue || depth < Int16.MinValue || depth > Int16.MaxValue)
            {
                return null;
            }

            return new TimeDepth { TimeOffsetSeconds = (ushort)timeOffset, Depth = (short)depth };
        }

        /// <summary>
        /// Looks for the profile folder first under its plain id and then with a ".raw" suffix;
        /// returns null when neither exists.
        /// </summary>
        internal static string GetProfileFolder(string completedProfilesFolder, string profileId)
        {
            var result = Path.Combine(completedProfilesFolder, profileId);
            if (Directory.Exists(result))
            {
                return result;
            }

            result += ".raw";
            return Directory.Exists(result) ? result : null;
        }

        /// <summary>
        /// Leading bins with no velocities are dropped. Once one bin is kept, every later bin is
        /// kept even if empty, so the profile starts at the first bin with data.
        /// </summary>
        internal static Profile ProcessingProfileToProfile(ProcessingProfile profile)
        {
            var bins = new List<Bin>(profile.Bins.Count);
            for (var i = 0; i < profile.Bins.Count; ++i)
            {
                var processingBin = profile.Bins[i];
                if (bins.Any() || processingBin.Velocities.Any())
                {
                    var average = processingBin.GetAverage();
                    var stdDev = processingBin.GetStdDev();

                    // Depth is the centre of bin i, using its index in the source list so dropped
                    // leading bins do not shift it: i = 3 with a BinSize of 2 gives 7.
                    // PercentRejected is always 0.
                    bins.Add(new Bin
                    {
                        Depth = (i + 0.5) * profile.BinSize,
                        Count = processingBin.Velocities.Count(),
                        PercentRejected = 0.0,
                        AverageVelocity = new Velocity { East = average.X, North = average.Y },
                        VelocityStdDev = new Velocity { East = stdDev.X, North = stdDev.Y }
                    });
                }
            }

            return new Profile { Bins = bins.ToArray() };
        }
    }
}
