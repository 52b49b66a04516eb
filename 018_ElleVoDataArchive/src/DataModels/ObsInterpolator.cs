/*
 * Provides a base for interpolation by observation type. Subclasses supply an ObsInterpolation
 * delegate and use the protected helpers to find the neighbours around a time and the fraction of
 * the gap that time covers. ObsInterpolation wraps the delegate and runs it on a background task.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using ElleVo.Common.Collections;

namespace ElleVo.DataArchive.DataModels
{
    public abstract class ObsInterpolator<T> where T: BaseObs
    {
        public abstract ObsInterpolation<T> Interpolator { get; }

        protected int GetNext(DateTime systemTime, IList<T> observations)
        {
            // The search covers the whole list and is keyed on UtcTime, so the list has to be
            // sorted by that time.
            var nextIndex = CollectionExtensions<T>.BinarySearchIndex(observations, 0, observations.Count, systemTime, (s) => s.UtcTime);
            return nextIndex;
        }
        protected T GetPrevious(int nextIndex, IList<T> observations)
        {
            T previous = null;
            previous = observations.ElementAt(nextIndex-1);
            return previous;
        }
        protected TimeSpan Duration(T previous, T next)
        {
            var duration = next.UtcTime - previous.UtcTime;
            return duration;
        }
        protected double Ratio(DateTime systemTime, T previous, T next)
        {
            // Elapsed ticks since previous divided by the ticks between the two, e.g. 4 s into a
            // 10 s gap gives 0.4; times between the neighbours give values from 0 to 1.
            var ratio = (double)(systemTime - previous.UtcTime).Ticks/Duration(previous, next).Ticks;
            return ratio;
        }
    }
    public class ObsInterpolation<T> where T: BaseObs
    {
        private Func<DateTime, IList<T>, T> interpolator;
        public ObsInterpolation(Func<DateTime, IList<T>, T> interpolator)
        {
            // A null delegate is rejected here, so Interpolate never needs to check it.
            if (interpolator == null)
            {
                throw new ArgumentNullException();
            }
            this.interpolator = interpolator;
        }
        public async Task<T> Interpolate(IList<T> observations, DateTime timestamp)
        {
            // Task.Run puts the synchronous delegate on the thread pool so callers can await it.
            return await Task.Run(() =>
            {
                return interpolator(timestamp, observations);
            });
        }
    }
}
