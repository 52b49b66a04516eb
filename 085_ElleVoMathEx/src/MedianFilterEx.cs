/*
 * Median-filters a stream of multi-valued samples. Each numeric property is pulled out with its
 * accessor and passed through that property's own online median filter of the given window size. A
 * sample is then rebuilt from the filtered values with the creator.
 */
using System;
using MathNet.Filtering.Median;

namespace ElleVo.MathEx
{
    public class MedianFilterEx<T>
    {
        private readonly OnlineMedianFilter[] filters;
        private readonly Func<T, double>[] accessors;
        private readonly int numProperties;
        private readonly Func<double[], T> creator;
        private readonly int windowSize;

        public MedianFilterEx(int windowSize, Func<double[], T> creator, params Func<T, double>[] accessors)
        {
            this.windowSize = windowSize;
            numProperties = accessors.Length;
            this.accessors = accessors;
            this.creator = creator;
            filters = new OnlineMedianFilter[numProperties];
            for (var i = 0; i < numProperties; i++)
            {
                filters[i] = new OnlineMedianFilter(windowSize);
            }
        }

        public void Reset()
        {
            for (var i = 0; i < numProperties; i++)
            {
                filters[i].Reset();
            }
        }

        public T ProcessSample(T sample)
        {
            var values = new double[numProperties];
            for (var i = 0; i < numProperties; i++)
            {
                // Each property is filtered independently, so one output can combine medians taken
                // from different input samples; values reach the creator in accessor order.
                values[i] = filters[i].ProcessSample(accessors[i](sample));
            }

            return creator(values);
        }
    }
}
