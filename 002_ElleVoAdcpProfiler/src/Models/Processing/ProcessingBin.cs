/*
 * Collects velocities for one depth range in a sliding window of at most samplesToAverage entries.
 * AddVelocity keeps a running count, sum and sum of squares of the valid entries in the window, so
 * GetAverage and GetStdDev compute from these values without scanning. GetMedian sorts the valid
 * values under the same lock that AddVelocity takes. A second bounded queue collects each added
 * velocity, and GetNewVelocities drains it. GetAverage and GetStdDev read the running values
 * without taking the lock.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ElleVo.AdcpProfiler.Models.Common;
using ElleVo.Common.Collections;
using MathNet.Numerics.Statistics;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    class ProcessingBin
    {
        MovingStatistics movingStats1;
        MovingStatistics movingStats2;
        MovingStatistics movingStats3;
        MovingStatistics movingStats4;
        /// <summary>
        /// Sliding window of the most recent velocities, valid or not; the public Velocities
        /// property exposes this same queue.
        /// </summary>
        readonly Queue<ProcessingVelocity> velocities;
        object locker;
        int samplesToAverage;
        /// <summary>
        /// Holds every velocity added since the last GetNewVelocities call; the queue is built with
        /// a limit of three windows' worth.
        /// </summary>
        ConcurrentQueue<ProcessingVelocity> newVelocities;
        /// <summary>
        /// Counts the valid entries in the window, which can be fewer than Count. sum and sum2 hold
        /// the component sums and sums of squares of exactly those entries.
        /// </summary>
        int averageCount;
        ProcessingVelocity sum = new ProcessingVelocity(0, 0, 0, 0, true);
        ProcessingVelocity sum2 = new ProcessingVelocity(0, 0, 0, 0, true);

        public ProcessingBin(double depth,
                             double minDepth,
                             double maxDepth, 
                             int samplesToAverage)
        {
            movingStats1 = new MovingStatistics(samplesToAverage);
            movingStats2 = new MovingStatistics(samplesToAverage);
            movingStats3 = new MovingStatistics(samplesToAverage);
            movingStats4 = new MovingStatistics(samplesToAverage);
            velocities = new Queue<ProcessingVelocity>();
            newVelocities = new FixedSizedConcurrentQueue<ProcessingVelocity>(samplesToAverage * 3);
            this.samplesToAverage = samplesToAverage;
            Depth = depth;
            MinDepth = minDepth;
            MaxDepth = maxDepth;
            Velocities = velocities;
            locker = new object();
        }

        public double Depth { get; private set; }

        public double MinDepth { get; private set; }

        public double MaxDepth { get; private set; }

        public Queue<ProcessingVelocity> Velocities { get; private set; }

        public ProcessingVelocity GetAverage()
        {
            // With no valid entry in the window, the method returns Undefined instead of dividing
            // by zero.
            if (averageCount == 0)
            {
                return ProcessingVelocity.Undefined;
            }

            // Takes the mean of each component from the running sums: valid X values of 1, 2 and 6
            // give 9 / 3 = 3.
            return new ProcessingVelocity(sum.X / averageCount,
                                          sum.Y / averageCount,
                                          sum.Z / averageCount, 
                                          sum.Error / averageCount,
                                          true);
        }

        public int CountUsed
        {
            get { return averageCount; }
        }

        public int Count
        {
            get
            {
                return velocities.Count;
            }
        }

        public ProcessingVelocity GetMedian()
        {
            lock (locker)
            {
                if (averageCount == 0)
                {
                    return ProcessingVelocity.Undefined;
                }

                // Relies on averageCount equalling the number of valid entries in the window,
                // which AddVelocity maintains.
                var xMedian = new List<double> (averageCount);

                // The window is read here under the lock, so AddVelocity cannot change it
                // meanwhile.
                xMedian.AddRange(velocities.Where(s => s.IsValid).Select(item => item.X));
                xMedian.Sort();

                // Index averageCount / 2 takes the middle value for odd counts and the upper
                // middle for even counts; sorted values 1, 2, 3, 4 give 3.
                var x = xMedian[averageCount / 2];
                var yMedian = new List<double> (averageCount);

                yMedian.AddRange(velocities.Where(s => s.IsValid).Select(item => item.Y));
                yMedian.Sort();

                var y = yMedian[averageCount / 2];
                var zMedian = new List<double> (averageCount);

                zMedian.AddRange(velocities.Where(s => s.IsValid).Select(item => item.Z));
                zMedian.Sort();

                var z = zMedian[averageCount / 2];
                var errorMedian = new List<double>(averageCount);

                errorMedian.AddRange(velocities.Where(s => s.IsValid).Select(item => item.Error));
                errorMedian.Sort();

                var error = errorMedian[averageCount / 2];

                return new ProcessingVelocity(x, y, z, error, true);
            }
        }

        public ProcessingVelocity GetStdDev()
        {
            // The count is read once, so the zero check and every component use the same value.
            var count = averageCount;

            if (count == 0)
            {
                return ProcessingVelocity.Undefined;
            }

            return new ProcessingVelocity(ServiceUtilities.StdDev (count, sum.X, sum2.X),
                                          ServiceUtilities.StdDev (count, sum.Y, sum2.Y),
                                          ServiceUtilities.StdDev (count, sum.Z, sum2.Z), 
                                          ServiceUtilities.StdDev(count, sum.Error, sum2.Error),
                                          true);
        }

        /// <summary>
        /// Drains the new-velocity queue, so each velocity is returned by at most one call.
        /// </summary>
        public List<ProcessingVelocity> GetNewVelocities()
        {
            var result = new List<ProcessingVelocity>();

            ProcessingVelocity velocity;

            while (newVelocities.TryDequeue(out velocity))
            {
                result.Add(velocity);
            }

            return result;
        }

        public void AddVelocity(ProcessingVelocity value)
        {
            lock (locker)
            {
                // Both queues receive every value; only valid values update the running statistics
                // below.
                velocities.Enqueue(value);
                newVelocities.Enqueue(value);

                if (value.IsValid)
                {
                    averageCount++;
                    sum = new ProcessingVelocity(sum.X + value.X,
                                                 sum.Y + value.Y,
                                                 sum.Z + value.Z,
                                                 sum.Error + value.Error,
                                                 true);
                    sum2 = new ProcessingVelocity(sum2.X + value.X * value.X,
                                                  sum2.Y + value.Y * value.Y,
                                                  sum2.Z + value.Z * value.Z,
                                                  sum2.Error + value.Error * value.Error,
                                                  true);
                }

                // Once the window exceeds samplesToAverage, the oldest entry leaves; with a limit
                // of 3, the fourth add evicts the first. Its contribution is subtracted only if it
                // was valid, which matches how it was added.
                if (velocities.Count > samplesToAverage)
                {
                    var temp = velocities.Dequeue();

                    if (temp.IsValid)
                    {
                        averageCount--;
                        sum = new ProcessingVelocity(sum.X - temp.X,
                                                     sum.Y - temp.Y,
                                                     sum.Z - temp.Z,
                                                     sum.Error - temp.Error,
                                                     true);
                        sum2 = new ProcessingVelocity(sum2.X - temp.X * temp.X,
                                                      sum2.Y - temp.Y * temp.Y,
                                                      sum2.Z - temp.Z * temp.Z,
                                                      sum2.Error - temp.Error * temp.Error,
                                                      true);
                    }
                }
            }
        }
    }
}
