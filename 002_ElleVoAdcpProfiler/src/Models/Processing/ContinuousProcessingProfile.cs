/*
 * Sorts processed velocities into fixed-height depth bins that are created on demand, and copies
 * raw cell data into two bounded queues: one for accepted cells and one for every cell. Vessel
 * speed readings feed a separate reference bin, and its running average becomes the vessel's
 * motion. Temperature, heading, elevations and position are kept as last values. GetStatus drains
 * both raw queues and packages them with the bins, the stored values and the vessel motion into a
 * ProfileStatus, so each status carries only the samples added since the previous drain. Reset
 * recomputes the bin size and empties the bins and queues.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ElleVo.AdcpProfiler.Models.Common;
using ElleVo.AdcpProfiler.Models.Status;
using ElleVo.Common.Collections;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Time;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    class ContinuousProcessingProfile : ITakeVelocity
    {
        /// <summary>
        /// Holds RawSample copies of accepted cells only; the queue is built with a limit of 200
        /// entries.
        /// </summary>
        readonly ConcurrentQueue<RawSample> samples = new FixedSizedConcurrentQueue<RawSample>(200);
        readonly List<ProcessingBin> bins = new List<ProcessingBin>();
        /// <summary>
        /// Receives every cell passed to AddVelocity, accepted or not, each tagged with its
        /// Accepted flag.
        /// </summary>
        readonly ConcurrentQueue<RawSample> rejected = new FixedSizedConcurrentQueue<RawSample>(200);
        /// <summary>
        /// Averages vessel velocity from AddVesselSpeed; its depth arguments are zero because it is
        /// not indexed by depth.
        /// </summary>
        ProcessingBin vesselReferenceBin;
        /// <summary>
        /// These predicates are combined by IsAccepted. They read the settings object at call time,
        /// so threshold changes on that object take effect without rebuilding them.
        /// </summary>
        Func<DepthCell, bool> cmFilter;
        Func<DepthCell, bool> eiFilter;
        Func<DepthCell, bool> velocityFilter;
        ProfilerSettings settings;
        Guid sourceId;

        public ContinuousProcessingProfile(Guid sourceId,
                                           ProfilerSettings settings)
        {
            vesselReferenceBin = new ProcessingBin(0, 0, 0, settings.AveragingSamples);
            this.sourceId = sourceId;
            this.settings = settings;

            // SetNumber divides the absolute working depth evenly: a working depth of -20 with 10
            // bins gives a BinSize of 2.0. SizeBased takes the configured size as is. Any other
            // mode throws.
            switch (settings.BinControlSettings.Mode)
            {
                case BinControlMode.SizeBased:
                    BinSize = settings.BinControlSettings.BinSize.ElevationValue;
                    break;

                case BinControlMode.SetNumber:
                    BinSize = Math.Abs(settings.BinControlSettings.WorkingDepth.ElevationValue) / settings.BinControlSettings.NumberOfBins;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Bins is a read-only view of the live list, so it also shows bins that AddVelocity
            // adds later.
            Bins = bins.AsReadOnly();
            Samples = samples;
            Rejected = rejected;
            // Each filter passes only when the four-beam mean strictly exceeds its minimum; for
            // example, correlations of 60, 70, 80 and 90 average 75.
            cmFilter = dc => (dc.CM1 + dc.CM2 + dc.CM3 + dc.CM4) / 4 > settings.MinCorrelationMagnitude;
            eiFilter = dc => (dc.EI1 + dc.EI2 + dc.EI3 + dc.EI4) / 4 > settings.MinEchoIntensity;
            // Only beams 1 to 3 are checked, and each must be strictly below MaxSpeed in
            // magnitude.
            velocityFilter = dc => Math.Abs(dc.Vel1) < settings.MaxSpeed.MetresPerSecond &&
                                   Math.Abs(dc.Vel2) < settings.MaxSpeed.MetresPerSecond &&
                                   Math.Abs(dc.Vel3) < settings.MaxSpeed.MetresPerSecond;
            // Location starts invalid, so LocationIsValid returns false until UpdateGeographic2D
            // supplies a position.
            Location = Geographic2D.Invalid;
        }

        public ContinuousProcessingProfile(Guid sourceId,
                                           ProfilerSettings settings,
                                           IReadOnlyList<TimeTaggedValue> externalHeading,
                                           IReadOnlyList<TimeTaggedValue> externalDepth)
            : this(sourceId, settings)
        {
        }

        public void AddVelocity(double depth,
                                ProcessingVelocity velocity,
                                DepthCell cell)
        {
            // The cast truncates toward zero, so a depth of 5.3 with a BinSize of 2.0 gives index
            // 2.
            var index = (int)(depth / BinSize);

            if (index < 0)
            {
                return;
            }

            // Bins are appended until the index exists, which keeps the list contiguous. Bin n is
            // centred at (n + 0.5) * BinSize, so bin 2 with a BinSize of 2.0 spans 4.0 to 6.0
            // around 5.0.
            while (index >= bins.Count)
            {
                var binDepth = (bins.Count + 0.5) * BinSize;
                var minDepth = binDepth - BinSize / 2.0;
                var maxDepth = binDepth + BinSize / 2.0;

                bins.Add(new ProcessingBin(binDepth, minDepth, maxDepth, settings.AveragingSamples));
            }

            // The bin receives the velocity whether accepted or not; ProcessingBin uses the
            // velocity's own IsValid to decide what enters its statistics.
            bins[index].AddVelocity(velocity);

            // Only accepted cells are copied to the sample queue.
            if (velocity.Accepted)
            {
                samples.Enqueue(new RawSample(depth,
                                              cell.Vel1,
                                              cell.Vel2,
                                              cell.Vel3,
                                              cell.Vel4,
                                              cell.CM1,
                                              cell.CM2,
                                              cell.CM3,
                                              cell.CM4,
                                              cell.EI1,
                                              cell.EI2,
                                              cell.EI3,
                                              cell.EI4,
                                              cell.PG1,
                                              cell.PG2,
                                              cell.PG3,
                                              cell.PG4,
                                              velocity.Accepted));
            }

            // Every cell, including accepted ones, is copied to this queue.
            rejected.Enqueue(new RawSample(depth,
                                          cell.Vel1,
                                          cell.Vel2,
                                          cell.Vel3,
                                          cell.Vel4,
                                          cell.CM1,
                                          cell.CM2,
                                          cell.CM3,
                                          cell.CM4,
                                          cell.EI1,
                                          cell.EI2,
                                          cell.EI3,
                                          cell.EI4,
                                          cell.PG1,
                                          cell.PG2,
                                          cell.PG3,
                                          cell.PG4,
                                          velocity.Accepted));
        }

        /// <summary>
        /// All three filters must pass, and evaluation stops at the first one that fails.
        /// </summary>
        public bool IsAccepted(DepthCell cell)
        {
            return cmFilter(cell) && eiFilter(cell) && velocityFilter(cell);
        }

        public void AddTemperature(Temperature value)
        {
            Temperature = value;
        }

        public void AddVesselHeading(Angle value)
        {
            VesselHeading = value;
        }

        public void AddExternalElevation(Length value)
        {
            ExternalElevation = value;
        }

        public void AddSeabedElevation(Length value)
        {
            SeabedElevation = value;
        }

        /// <summary>
        /// Only the reference bin is updated here; GetStatus reads its average later.
        /// </summary>
        public void AddVesselSpeed(VelocityHorizontalObservation value)
        {
            var vesselMotionX = value.VelocityX.MetresPerSecond;
            var vesselMotionY = value.VelocityY.MetresPerSecond;

            vesselReferenceBin.AddVelocity(new ProcessingVelocity(vesselMotionX, vesselMotionY, 0, 0, true));
        }

        /// <summary>
        /// Drains the queue, so a second call returns only samples enqueued in between. Checking
        /// Any and then calling TryDequeue still ends correctly if another thread empties the queue
        /// first.
        /// </summary>
        public List<RawSample> GetRawSamples()
        {
            var result = new List<RawSample>();

            while (samples.Any())
            {
                RawSample sample;

                if (samples.TryDequeue(out sample))
                {
                    result.Add(sample);
                }
            }

            return result;
        }

        public List<RawSample> GetRejectedSamples()
        {
            var result = new List<RawSample>();

            while (rejected.Any())
            {
                RawSample sample;

                if (rejected.TryDequeue(out sample))
                {
                    result.Add(sample);
                }
            }

            return result;
        }

        public void UpdateGeographic2D(Geographic2D data)
        {
            Location = data;
        }

        /// <summary>
        /// Recomputes BinSize from the current settings, so a changed bin mode or size applies to
        /// the bins built afterwards. All bins and queued samples are discarded, and vessel
        /// averaging restarts.
        /// </summary>
        public void Reset()
        {
            switch (settings.BinControlSettings.Mode)
            {
                case BinControlMode.SizeBased:
                    BinSize = settings.BinControlSettings.BinSize.ElevationValue;
                    break;

                case BinControlMode.SetNumber:
                    BinSize = Math.Abs(settings.BinControlSettings.WorkingDepth.ElevationValue) / settings.BinControlSettings.NumberOfBins;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            cmFilter = dc => (dc.CM1 + dc.CM2 + dc.CM3 + dc.CM4) / 4 > settings.MinCorrelationMagnitude;
            eiFilter = dc => (dc.EI1 + dc.EI2 + dc.EI3 + dc.EI4) / 4 > settings.MinEchoIntensity;
            vesselReferenceBin = new ProcessingBin(0, 0, 0, settings.AveragingSamples);
            bins.Clear();

            while (samples.Any())
            {
                RawSample sample;

                samples.TryDequeue(out sample);
            }

            while (rejected.Any())
            {
                RawSample sample;

                rejected.TryDequeue(out sample);
            }
        }

        public Geographic2D Location { get; set; }

        public Temperature Temperature { get; set; }

        public Angle VesselHeading { get; set; }

        public Length SeabedElevation { get; set; }

        public Length ExternalElevation { get; set; }

        public Angle VesselCMG { get; set; }

        public Speed VesselSpeed { get; set; }

        public double BinSize { get; private set; }

        public IReadOnlyList<ProcessingBin> Bins { get; }

        public IEnumerable<RawSample> Samples { get; }

        public IEnumerable<RawSample> Rejected { get; }

        /// <summary>
        /// The location is valid only when it is non-null, its IsValid flag is set and its CrsCode
        /// is nonzero.
        /// </summary>
        public bool LocationIsValid()
        {
            return (Location != null) && Location.IsValid && Location.CrsCode != 0;
        }

        public ProfileStatus GetStatus()
        {
            // Both raw queues are drained here, so any other caller of GetRawSamples or
            // GetRejectedSamples splits the data with this method.
            var samples = GetRawSamples();
            var rejected = GetRejectedSamples();
            // With no vessel speed readings, the average is ProcessingVelocity.Undefined.
            var vesselMotion = vesselReferenceBin.GetAverage();
            var vesselMotionAngle = Angle.FromDegrees(vesselMotion.Azimuth);
            var vesselMotionSpeed = Speed.FromMetersPerSecond(vesselMotion.HorizontalSpeed);
            // Vessel motion is passed on for correction only when CorrectForVesselSpeed is set;
            // otherwise it is null.
            var vesselMotionData = settings.CorrectForVesselSpeed ? vesselMotion : (ProcessingVelocity?)null;

            return new ProfileStatus(sourceId,
                                     TimeController.UtcNow,
                                     this,
                                     Temperature,
                                     VesselHeading,
                                     vesselMotionAngle,
                                     vesselMotionSpeed,
                                     SeabedElevation.Inverse(),
                                     samples,
                                     rejected,
                                     vesselMotionData);
        }
    }
}
