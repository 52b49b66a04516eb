/*
 * Turns decoded ADCP depth cells into depth-binned velocity statistics and smooths depth or angle
 * series. ProcessingProfile receives one cell at a time through AddVelocity, which files the
 * velocity into a fixed-size depth bin and into one combined bin, then keeps a raw copy in either
 * the accepted or the rejected list. IsAccepted applies the correlation, echo-intensity and speed
 * thresholds from the settings captured at construction. The ADCP and external depth and heading
 * series are only appended to and exposed through read-only views. ProcessingVelocity is the
 * per-cell velocity value that carries its own accepted flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.Common;
using ElleVo.Common.Extensions;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    internal class ProcessingProfile : ITakeVelocity
    {
        private readonly List<ProcessingBin> bins = new List<ProcessingBin>();
        private readonly List<RawSample> samples = new List<RawSample>();
        private readonly List<RawSample> rejected = new List<RawSample>();
        private readonly List<TimeTaggedValue> adcpDepth = new List<TimeTaggedValue>();
        private readonly List<TimeTaggedValue> externalDepth = new List<TimeTaggedValue>();
        private readonly List<TimeTaggedValue> adcpHeading = new List<TimeTaggedValue>();
        private readonly List<TimeTaggedValue> externalHeading = new List<TimeTaggedValue>();
        /// <summary>
        /// Built once from the settings, so later changes to that settings object are seen through
        /// the captured reference when a filter runs.
        /// </summary>
        private readonly Func<DepthCell, bool> cmFilter;
        private readonly Func<DepthCell, bool> eiFilter;
        private readonly Func<DepthCell, bool> velocityFilter;

        public ProcessingProfile(ProfilerSettings settings)
        {
            AveragingSamples = settings.AveragingSamples;
            BinSize = settings.BinControlSettings.BinSize.ElevationValue;
            // Each public list is a read-only wrapper over the private list, so it shows later
            // additions without exposing Add.
            Bins = bins.AsReadOnly();
            Samples = samples.AsReadOnly();
            Rejected = rejected.AsReadOnly();
            AdcpDepth = adcpDepth.AsReadOnly();
            ExternalDepth = externalDepth.AsReadOnly();
            AdcpHeading = adcpHeading.AsReadOnly();
            ExternalHeading = externalHeading.AsReadOnly();
            // The combined bin spans every depth, so it has no centre or bounds and uses NaN for
            // them.
            CombinedBin = new ProcessingBin(double.NaN, double.NaN, double.NaN, settings.AveragingSamples);
            // Byte sums become int and divide as integers, so CM values 70, 71, 71, 71 sum to 283
            // and give 70, which must be strictly above the minimum.
            cmFilter = dc => ((dc.CM1 + dc.CM2 + dc.CM3 + dc.CM4) / 4) > settings.MinCorrelationMagnitude;
            eiFilter = dc => ((dc.EI1 + dc.EI2 + dc.EI3 + dc.EI4) / 4) > settings.MinEchoIntensity;
            // Only the first three beam velocities are compared, each by absolute value and
            // strictly below the maximum speed.
            velocityFilter = dc => Math.Abs(dc.Vel1) < settings.MaxSpeed.MetresPerSecond
                                   && Math.Abs(dc.Vel2) < settings.MaxSpeed.MetresPerSecond
                                   && Math.Abs(dc.Vel3) < settings.MaxSpeed.MetresPerSecond;
        }

        /// <summary>
        /// Replaces the external depth and heading views with the caller's lists, so those
        /// properties read the caller's data rather than this profile's own lists.
        /// </summary>
        public ProcessingProfile(
            ProfilerSettings settings,
            IReadOnlyList<TimeTaggedValue> externalHeading,
            IReadOnlyList<TimeTaggedValue> externalDepth)
            : this(settings)
        {
            ExternalDepth = externalDepth;
            ExternalHeading = externalHeading;
        }

        public double BinSize { get; }

        public int AveragingSamples { get; }

        public IReadOnlyList<ProcessingBin> Bins { get; }

        public IReadOnlyList<RawSample> Samples { get; }

        public IReadOnlyList<RawSample> Rejected { get; }

        public IReadOnlyList<TimeTaggedValue> AdcpDepth { get; }

        public IReadOnlyList<TimeTaggedValue> ExternalDepth { get; }

        public IReadOnlyList<TimeTaggedValue> AdcpHeading { get; }

        public IReadOnlyList<TimeTaggedValue> ExternalHeading { get; }

        public ProcessingBin CombinedBin { get; }

        /// <summary>
        /// Drops samples whose X is NaN, smooths the remaining series, and maps the results back
        /// onto the full input order through MergeValues; with fewer than 10 usable samples nothing
        /// is returned.
        /// </summary>
        public static IEnumerable<Sample> SmoothLinearSamples(IReadOnlyCollection<Sample> samples)
        {
            var numSamples = new List<double>(samples.Count);
            var values = new List<double>(samples.Count);
            foreach (var s in samples)
            {
                if (double.IsNaN(s.X)) continue;
                numSamples.Add(s.X);
                values.Add(s.Y);
            }

            // Can't smooth fewer than 10 samples
            if (values.Count < 10) return Enumerable.Empty<Sample>();
            var loess = new LoessInterpolator(0.2, 0);
            var smoothedValues = loess.Smooth(values, numSamples);
            return MergeValues(samples, values, smoothedValues);
        }

        /// <summary>
        /// Treats X as an angle in degrees and smooths its cosine and sine separately against Y, so
        /// values near 0 and 360 are not averaged through 180.
        /// </summary>
        public static IEnumerable<Sample> SmoothAngularSamples(IReadOnlyCollection<Sample> samples)
        {
            var numSamples = new List<double>(samples.Count);
            var values = new List<double>(samples.Count);
            var sampleValuesSin = new List<double>(samples.Count);
            foreach (var s in samples)
            {
                if (double.IsNaN(s.X)) continue;

                numSamples.Add(s.Y);
                // Degrees to radians, e.g. 90 becomes pi/2, giving cos 0 and sin 1.
                var angle = s.X * Math.PI / 180.0;
                values.Add(Math.Cos(angle));
                sampleValuesSin.Add(Math.Sin(angle));
            }

            // Can't smooth fewer than 10 samples
            if (numSamples.Count < 10) return Enumerable.Empty<Sample>();
            var loess = new LoessInterpolator(0.2, 0);
            var smoothedValues = loess.Smooth(numSamples, values);
            var smoothedValuesSin = loess.Smooth(numSamples, sampleValuesSin);

            var outputValueList = new List<double>();
            for (var i = 0; i < smoothedValues.Length; i++)
            {
                // Atan2 rebuilds the angle from the smoothed sine and cosine: inputs of 350 and 10
                // smooth to sine near 0 and cosine near 0.985, giving about 0 degrees.
                var v = Math.Atan2(smoothedValuesSin[i], smoothedValues[i]) * 180.0 / Math.PI;
                // Atan2 returns -180 to 180, so a result of -90 is shifted to 270 to keep output
                // in 0 to 360.
                if (v < 0) v += 360;
                outputValueList.Add(v);
            }

            return MergeValues(samples, numSamples, outputValueList);
        }

        /// <summary>
        /// Walks the full input in order with a cursor into the kept Y values; when the kept Y at
        /// the cursor is within 0.1 of the sample's Y, the smoothed value at that cursor is emitted
        /// and the cursor advances, otherwise NaN is emitted. Results are produced lazily as the
        /// caller enumerates.
        /// </summary>
        private static IEnumerable<Sample> MergeValues(
            IReadOnlyCollection<Sample> fullRangeValues,
            IReadOnlyList<double> smoothedYValues,
            IReadOnlyList<double> smoothedXValues)
        {
            var epsilon = new RealExtensions.Epsilon(0.1);
            var index = 0;
            foreach (var sample in fullRangeValues)
            {
                if (index < smoothedYValues.Count && smoothedYValues[index].EQ(sample.Y, epsilon))
                {
                    yield return new Sample(0, smoothedXValues[index], sample.Y);
                    index++;
                }
                else
                {
                    yield return new Sample(0, double.NaN, sample.Y);
                }
            }
        }

        public void AddVelocity(double depth, ProcessingVelocity velocity, DepthCell cell)
        {
            // Add to appropriate bin
            var index = (int)(depth/BinSize);
            // Truncation picks the bin: depth 2.3 with a 1.0 bin size gives index 2. Missing bins
            // up to that index are created in order, so bin 2 has centre 2.5 and bounds 2.0 to
            // 3.0.
            if (index < 0) return;
            while (index >= bins.Count) bins.Add(new ProcessingBin((bins.Count + 0.5)*BinSize, (bins.Count + 0)*BinSize, (bins.Count + 1)*BinSize, AveragingSamples));
            // Every velocity, accepted or not, goes to both its depth bin and the combined bin.
            bins[index].AddVelocity(velocity);
            CombinedBin.AddVelocity(velocity);

            // Add to relavent accepted/rejected list
            if (velocity.IsValid)
            {
                samples.Add(new RawSample(
                    depth, 
                    cell.Vel1, cell.Vel2, cell.Vel3, cell.Vel4, 
                    cell.CM1, cell.CM2, cell.CM3, cell.CM4,
                    cell.EI1, cell.EI2, cell.EI3, cell.EI4,
                    cell.PG1, cell.PG2, cell.PG3, cell.PG4));
            }
            else
            {
                rejected.Add(new RawSample(
                    depth, 
                    cell.Vel1, cell.Vel2, cell.Vel3, cell.Vel4,
                    cell.CM1, cell.CM2, cell.CM3, cell.CM4,
                    cell.EI1, cell.EI2, cell.EI3, cell.EI4,
                    cell.PG1, cell.PG2, cell.PG3, cell.PG4));
            }
        }

        /// <summary>
        /// A cell passes only if all three thresholds hold; the speed filter is not reached when an
        /// earlier one fails.
        /// </summary>
        public bool IsAccepted(DepthCell cell)
        {
            return cmFilter(cell) && eiFilter(cell) && velocityFilter(cell);
        }

        public void AddAdcpDepth(DateTime utcTime, double depthMetres)
        {
            adcpDepth.Add(new TimeTaggedValue(utcTime, depthMetres));
        }

        public void AddExternalDepth(TimeTaggedValue value)
        {
            externalDepth.Add(value);
        }

        public void AddAdcpHeading(DateTime utcTime, double headingDecimalDegrees)
        {
            adcpHeading.Add(new TimeTaggedValue(utcTime, headingDecimalDegrees));
        }

        public void AddExternalHeading(TimeTaggedValue value)
        {
            externalHeading.Add(value);
        }
    }

    /// <summary>
    /// One cell's velocity; for beam data the fourth beam velocity is stored in Error.
    /// </summary>
    public struct ProcessingVelocity : IEquatable<ProcessingVelocity>
    {
        /// <summary>
        /// All-NaN and not accepted, so IsValid is false.
        /// </summary>
        public static readonly ProcessingVelocity Undefined = new ProcessingVelocity(double.NaN, double.NaN, double.NaN, double.NaN, false);

        public ProcessingVelocity(double x, double y, double z, double error, bool accepted = true)
        {
            X = x;
            Y = y;
            Z = z;
            Error = error;
            Accepted = accepted;
        }

        public double X { get; }

        public double Y { get; }

        public double Z { get; }

        public double Error { get; }

        /// <summary>
        /// E.g. X 3 and Y 4 give a speed of 5.
        /// </summary>
        public double HorizontalSpeed => Math.Sqrt(X*X + Y*Y);

        public double Azimuth
        {
            get
            {
                // Atan2 of X over Y measures clockwise from the Y axis: X 1, Y 0 gives 90; X -1, Y
                // 0 gives -90, which becomes 270.
                var azimuth = Math.Atan2(X, Y)*180.0/Math.PI%360.0;
                if (azimuth < 0) azimuth += 360;
                return azimuth;
            }
        }

        public bool Accepted { get; set; }

        /// <summary>
        /// Requires every component and the accepted flag to be valid, so a rejected cell is never
        /// valid even with finite values.
        /// </summary>
        public bool IsValid => X.IsValid() && Y.IsValid() && Z.IsValid() && Error.IsValid() && Accepted;

        /// <summary>
        /// Accepted is left out, so two velocities that differ only in that flag compare equal,
        /// matching GetHashCode.
        /// </summary>
        public bool Equals(ProcessingVelocity other)
        {
            return X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z) && Error.Equals(other.Error);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is ProcessingVelocity && Equals((ProcessingVelocity) obj);
        }

        public override int GetHashCode()
        {
            // Multiplying by 397 can overflow; unchecked lets it wrap instead of throwing in a
            // checked build.
            unchecked
            {
                var hashCode = X.GetHashCode();
                hashCode = (hashCode*397) ^ Y.GetHashCode();
                hashCode = (hashCode*397) ^ Z.GetHashCode();
                hashCode = (hashCode*397) ^ Error.GetHashCode();
                return hashCode;
            }
        }
    }
}
