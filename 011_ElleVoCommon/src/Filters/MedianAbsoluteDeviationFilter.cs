/*
 * Removes outliers from a set of samples by comparing each value's distance from the median with a
 * threshold. The threshold is correlationFactor × MAD × confidenceLevel, where MAD is the median
 * of the absolute deviations, computed with the Median extensions. One method lazily yields the
 * samples that pass, and the other deletes the outliers from a list in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using ElleVo.Common.Extensions;

namespace ElleVo.Common.Filters
{
    public static class MedianAbsoluteDeviationFilter
    {
        public static IEnumerable<T> FilterMedianAbsoluteDeviation<T>(
            this IEnumerable<T> samples,
            Func<T, double> selector,
            double correlationFactor = 1.4826,
            double confidenceLevel = 1.96)
        {
            if (samples != null && samples.Any())
            {
                // The samples are enumerated three times here: for the median, for the deviations
                // and for the final pass. A lazy sequence is therefore re-evaluated each time.
                var median = samples.Median(selector);
                var m = samples.Select(i => Math.Abs(selector(i) - median)).Median();
                var s = correlationFactor * m;
                // Example: values 1,2,3,4,100 have median 3 and deviations 2,1,0,1,97, whose
                // median is 1. The threshold is then about 1.4826×1.96 ≈ 2.91, so only 100 is
                // dropped.
                var threshold = s * confidenceLevel;

                foreach (var sample in samples)
                {
                    // The test is written as "not greater than", so a NaN distance keeps the
                    // sample. When MAD is 0, only values equal to the median survive.
                    if (!(Math.Abs(selector(sample) - median) > threshold))
                    {
                        yield return sample;
                    }
                }
            }
        }

        public static void FilterInPlaceMedianAbsoluteDeviation<T>(
            this List<T> samples,
            Func<T, double> selector,
            double correlationFactor = 1.483,
            double confidenceLevel = 1.96)
        {
            if (samples == null || !samples.Any())
                return;

            var median = samples.Median(selector);
            var m = samples.Select(i => Math.Abs(selector(i) - median)).Median();
            // The default factor here is 1.483 rather than 1.4826, so results can differ slightly
            // from the enumerable version.
            var s = correlationFactor * m * confidenceLevel;

            List<int> outliers = new List<int>();

            for (int i=0; i<samples.Count; i++)
            {
                if (Math.Abs(selector(samples[i]) - median) >  s)
                {
                    outliers.Add(i); 
                }
            }

            if (outliers.Any())
            {
                // Removing from the highest index first keeps the lower recorded indices valid.
                outliers.Reverse();
                foreach (var idx in outliers)
                {
                    samples.RemoveAt(idx);
                }
            }
        }
    }
}
