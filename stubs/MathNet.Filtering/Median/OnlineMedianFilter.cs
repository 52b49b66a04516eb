// Stand-in for MathNet.Filtering: the running median filter that ElleVo.MathEx's MedianFilterEx uses.
using System;
using System.Collections.Generic;

namespace MathNet.Filtering.Median
{
    /// <summary>
    /// Median over the last windowSize samples. Until the window is full, the median is over the
    /// samples seen so far; for an even count it is the mean of the two middle values.
    /// </summary>
    public class OnlineMedianFilter
    {
        private readonly int windowSize;
        private readonly Queue<double> window;
        private readonly List<double> ordered;

        public OnlineMedianFilter(int windowSize)
        {
            if (windowSize < 1)
                throw new ArgumentOutOfRangeException(nameof(windowSize));
            this.windowSize = windowSize;
            window = new Queue<double>(windowSize);
            ordered = new List<double>(windowSize);
        }

        public double ProcessSample(double sample)
        {
            if (window.Count == windowSize)
            {
                var oldest = window.Dequeue();
                var at = ordered.BinarySearch(oldest);
                ordered.RemoveAt(at);
            }

            window.Enqueue(sample);
            var index = ordered.BinarySearch(sample);
            ordered.Insert(index < 0 ? ~index : index, sample);

            var n = ordered.Count;
            return n % 2 == 1 ? ordered[n / 2] : (ordered[n / 2 - 1] + ordered[n / 2]) / 2;
        }

        public void Reset()
        {
            window.Clear();
            ordered.Clear();
        }
    }
}
