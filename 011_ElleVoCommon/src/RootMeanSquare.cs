using System;
using System.Collections.Generic;

namespace ElleVo.Common
{
    /// <summary>
    /// Rolling root-mean-square over a time window: each sample carries its time, and samples older
    /// than the sample period before the newest one leave the window.
    /// </summary>
    public class RootMeanSquare
    {
        private readonly Queue<KeyValuePair<TimeSpan, double>> samples = new Queue<KeyValuePair<TimeSpan, double>>();
        private TimeSpan samplePeriod;
        private TimeSpan time;
        private double sumOfSquares;
        private double rms;

        public RootMeanSquare(TimeSpan samplePeriod)
        {
            Reset(samplePeriod);
        }

        /// <summary>
        /// Time from the oldest to the newest sample in the window.
        /// </summary>
        public TimeSpan CurrentSamplePeriod => samples.Count == 0 ? TimeSpan.Zero : time - samples.Peek().Key;

        public int CurrentSampleSize => samples.Count;

        /// <summary>
        /// Drops all samples and starts a new window of the given period.
        /// </summary>
        public void Reset(TimeSpan samplePeriod)
        {
            this.samplePeriod = samplePeriod;
            samples.Clear();
            sumOfSquares = 0;
            rms = 0;
        }

        /// <summary>
        /// Adds the value taken at the given time and returns the RMS of the samples in the window.
        /// </summary>
        public double UpdateRms(TimeSpan time, double value)
        {
            this.time = time;
            samples.Enqueue(new KeyValuePair<TimeSpan, double>(time, value));
            sumOfSquares += value * value;
            while (time - samples.Peek().Key > samplePeriod)
            {
                var old = samples.Dequeue().Value;
                sumOfSquares -= old * old;
            }

            rms = Math.Sqrt(Math.Max(0, sumOfSquares) / samples.Count);
            return rms;
        }

        public override string ToString()
        {
            return $"RMS {rms:F3} of {CurrentSampleSize} samples over {CurrentSamplePeriod}";
        }
    }
}
