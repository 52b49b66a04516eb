/*
 * Walks two arrays in step, the found values and their distances, with one index serving both
 * Current and CurrentDistance. The object is its own enumerator: GetEnumerator hands back this
 * same instance, so every loop over it shares one position, and a second pass yields nothing until
 * Reset is called.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace ElleVo.Common.KdTree
{
    /// <summary>
    /// The result of a <see cref="KdTree{T}.NearestNeighbors(double[], int, double)"/> search:
    /// the values found, nearest first, with <see cref="CurrentDistance"/> giving the distance of
    /// <see cref="Current"/>.
    /// </summary>
    public class NearestNeighbour<T> : IEnumerator<T>, IEnumerable<T>
    {
        private readonly T[] values;
        private readonly double[] distances;
        /// <summary>
        /// -1 means before the first item and values.Length means past the last; Current and
        /// CurrentDistance throw outside that range.
        /// </summary>
        private int index = -1;

        internal NearestNeighbour(T[] values, double[] distances)
        {
            this.values = values;
            this.distances = distances;
        }

        public T Current
        {
            get
            {
                if (index < 0 || index >= values.Length)
                    throw new InvalidOperationException("The enumeration has not started or has ended.");
                return values[index];
            }
        }

        public double CurrentDistance
        {
            get
            {
                if (index < 0 || index >= values.Length)
                    throw new InvalidOperationException("The enumeration has not started or has ended.");
                return distances[index];
            }
        }

        object IEnumerator.Current => Current;

        public bool MoveNext()
        {
            // The index stops at values.Length, so calls after the end keep returning false and
            // the index grows no further.
            if (index < values.Length)
                index++;
            return index < values.Length;
        }

        public void Reset()
        {
            index = -1;
        }

        public void Dispose()
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
