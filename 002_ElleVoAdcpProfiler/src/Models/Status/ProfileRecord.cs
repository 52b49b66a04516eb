/*
 * Turns one processing bin's statistics into a record describing a single depth cell of a velocity
 * profile, with its depth range, per-axis velocity statistics and sample counts. Create is the
 * entry point: it reads the bin's average, median and standard deviation, shifts the horizontal
 * average and median by the vessel velocity, and copies the bin's velocities. The helper methods
 * derive bearing and horizontal speed from the stored east and north components. Equality and
 * hashing use the statistics and counts but leave out the timestamp, both lists and the id field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models.Status
{
    public class ProfileRecord : IEquatable<ProfileRecord>
    {
        private readonly Guid id = Guid.NewGuid();

        /// <summary>
        /// Builds a record from a bin's current statistics. The vessel velocity is added to the
        /// east and north average and median. For example, an average X of 0.3 m/s with a vessel X
        /// of -0.1 m/s gives an east average of 0.2 m/s. Standard deviations are not shifted,
        /// because adding the same constant to every sample leaves the spread unchanged. Vertical
        /// values and the depth fields are taken from the bin unchanged.
        /// </summary>
        internal static ProfileRecord Create(ProcessingBin bin, DateTime updateTimeStamp, ProcessingVelocity? vesselVelocity)
        {
            var average = bin.GetAverage();
            var median = bin.GetMedian();
            var stdDev = bin.GetStdDev();

            // A missing vessel velocity becomes a zero offset, so the bin's horizontal values are
            // stored as they are.
            var vesselVelocityEast = vesselVelocity?.X ?? 0;
            var vesselVelocityNorth = vesselVelocity?.Y ?? 0;


            return new ProfileRecord
            {
                UpdateTimeStamp = updateTimeStamp,
                Elevation = Length.FromMetres(bin.Depth).Inverse(),
                MaxDepth = Length.FromMetres(bin.MaxDepth),
                MinDepth = Length.FromMetres(bin.MinDepth),
                VelocityEastAvg = Speed.FromMetersPerSecond(average.X + vesselVelocityEast),
                VelocityNorthAvg = Speed.FromMetersPerSecond(average.Y + vesselVelocityNorth),
                VelocityEastMed = Speed.FromMetersPerSecond(median.X + vesselVelocityEast),
                VelocityNorthMed = Speed.FromMetersPerSecond(median.Y + vesselVelocityNorth),
                VelocityEastStd = Speed.FromMetersPerSecond(stdDev.X),
                VelocityNorthStd = Speed.FromMetersPerSecond(stdDev.Y),

                VelocityUpAvg = Speed.FromMetersPerSecond(average.Z),
                VelocityUpMed = Speed.FromMetersPerSecond(median.Z),
                VelocityUpStd = Speed.FromMetersPerSecond(stdDev.Z),

                NumObservation = bin.Velocities.Count,
                Velocities = bin.GetNewVelocities(),
                VelocityUsedCount = bin.CountUsed,
            };
        }

        public DateTime UpdateTimeStamp { get; set; }


        public Length Elevation { get; set; }

        public Length MinDepth { get; set; }

        public Length MaxDepth { get; set; }

        public Speed VelocityEastAvg { get; set; }
        public Speed VelocityNorthAvg { get; set; }

        public Speed VelocityEastMed { get; set; }
        public Speed VelocityNorthMed { get; set; }

        public Speed VelocityEastStd { get; set; }

        public Speed VelocityNorthStd { get; set; }

        public int VelocityUsedCount { get; set; }


        public Speed VelocityUpAvg { get; set; }
        public Speed VelocityUpMed { get; set; }
        public Speed VelocityUpStd { get; set; }

        public int NumObservation { get; set; }

        /// <summary>
        /// Create never fills this list, so records built there start with it empty; the setter is
        /// private.
        /// </summary>
        public List<RawSample> RawSamples { get; private set; } = new List<RawSample>();

        /// <summary>
        /// Create replaces the empty default with the result of the bin's GetNewVelocities.
        /// </summary>
        public List<ProcessingVelocity> Velocities { get; private set; } = new List<ProcessingVelocity>();

        /// <summary>
        /// The bearing comes from the average east and north components only; the vertical
        /// component plays no part.
        /// </summary>
        public Angle GetAverageAzimuth()
        {
            return Angle.Bearing(VelocityEastAvg, VelocityNorthAvg);
        }

        public Angle GetMedianAzimuth()
        {
            return Angle.Bearing(VelocityEastMed, VelocityNorthMed);
        }


        /// <summary>
        /// Takes the Euclidean magnitude of the east and north averages and ignores vertical speed.
        /// For example, east 3 m/s and north 4 m/s give 5 m/s.
        /// </summary>
        public Speed GetHorizontalAvgSpeed()
        {
            var east = VelocityEastAvg.MetresPerSecond;
            var north = VelocityNorthAvg.MetresPerSecond;

            return Speed.FromMetersPerSecond(Math.Sqrt(east * east + north * north));
        }

        /// <summary>
        /// Does the same calculation as the average version, but on the median components.
        /// </summary>
        public Speed GetHorizontalMedianSpeed()
        {
            var east = VelocityEastMed.MetresPerSecond;
            var north = VelocityNorthMed.MetresPerSecond;

            return Speed.FromMetersPerSecond(Math.Sqrt(east * east + north * north));
        }

        /// <summary>
        /// Compares the depth fields, every velocity statistic and both counts. UpdateTimeStamp,
        /// RawSamples, Velocities and the id field are not compared. As a result, records from
        /// different update times with identical statistics are equal.
        /// </summary>
        public bool Equals(ProfileRecord other)
        {
            if (other is null)
                return false;
            if (ReferenceEquals(this, other))
                return true;

            if (!Elevation.Equals(other.Elevation))
                return false;
            if (!MinDepth.Equals(other.MinDepth))
                return false;
            if (!MaxDepth.Equals(other.MaxDepth))
                return false;
            if (VelocityUsedCount != other.VelocityUsedCount)
                return false;
            if (!VelocityEastAvg.Equals(other.VelocityEastAvg))
                return false;
            if (!VelocityNorthAvg.Equals(other.VelocityNorthAvg))
                return false;
            if (!VelocityEastMed.Equals(other.VelocityEastMed))
                return false;
            if (!VelocityNorthMed.Equals(other.VelocityNorthMed))
                return false;
            if (!VelocityEastStd.Equals(other.VelocityEastStd))
                return false;

            if (!VelocityNorthStd.Equals(other.VelocityNorthStd))
                return false;

            if (!VelocityUpMed.Equals(other.VelocityUpMed))
                return false;
            if (!VelocityUpAvg.Equals(other.VelocityUpAvg))
                return false;
            if (!VelocityUpStd.Equals(other.VelocityUpStd))
                return false;

            if (NumObservation != other.NumObservation)
                return false;

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The exact type check means an instance of a derived class never equals a
            // ProfileRecord.
            if (obj.GetType() != GetType())
                return false;
            return Equals((ProfileRecord)obj);
        }

        /// <summary>
        /// Combines the same fields that Equals compares, so records that are equal also hash
        /// alike. The unchecked block lets the repeated multiply-by-31 steps wrap around on
        /// overflow instead of throwing.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hash = Elevation.GetHashCode();
                hash = hash * 31 + MinDepth.GetHashCode();
                hash = hash * 31 + MaxDepth.GetHashCode();
                hash = hash * 31 + VelocityUsedCount;
                hash = hash * 31 + VelocityEastAvg.GetHashCode();
                hash = hash * 31 + VelocityNorthAvg.GetHashCode();
                hash = hash * 31 + VelocityEastMed.GetHashCode();
                hash = hash * 31 + VelocityNorthMed.GetHashCode();
                hash = hash * 31 + VelocityEastStd.GetHashCode();
                hash = hash * 31 + VelocityNorthStd.GetHashCode();
                hash = hash * 31 + VelocityUpMed.GetHashCode();
                hash = hash * 31 + VelocityUpAvg.GetHashCode();
                hash = hash * 31 + VelocityUpStd.GetHashCode();
                hash = hash * 31 + NumObservation;
                return hash;
            }
        }
    }
}
