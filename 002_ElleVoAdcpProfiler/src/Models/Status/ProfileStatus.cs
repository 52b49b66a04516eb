/*
 * Holds one ADCP profile snapshot: time, location, vessel motion, water depth, temperature, raw
 * and rejected samples, and the per-depth bins. The public constructor copies the bins into a
 * read-only list and derives surface and water-column velocities from them. Each velocity is
 * turned from east/north into transverse/longitudinal by CellRotation.RotateCell using the vessel
 * heading. The internal constructor builds bin records from a processing profile and hands them to
 * the public one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElleVo.AdcpProfiler.Models.Processing;
using ElleVo.Common.Coordinates;
using ElleVo.Common.Units;

namespace ElleVo.AdcpProfiler.Models.Status
{
    public class ProfileStatus
    {
        public ProfileStatus(Guid sourceId, DateTime utcTime, Geographic2D location, IEnumerable<ProfileRecord> profileRecords, Temperature temperature, 
            Angle vesselHeading, Angle vesselCmg, Speed vesselSpeed, 
            Length waterDepth,
            List<RawSample> rawSamples = null, List<RawSample> rejected = null, ProcessingVelocity? vesselProcessingVelocity = null)
        {
            SourceId = sourceId;
            SampleTime = utcTime;
            Location = location;
            RawSamples = rawSamples;
            RejectedSamples = rejected;

            Temperature = temperature;

            VesselHeading = vesselHeading;
            VesselCMG = vesselCmg;
            VesselSpeed = vesselSpeed;
            WaterDepth = waterDepth;
            VesselProcessingVelocity = vesselProcessingVelocity;

            // Copying keeps later changes to the caller's sequence out of Bins.
            var binList = new List<ProfileRecord>(profileRecords);
            Bins = binList.AsReadOnly();

            // Surface velocity comes from the first bin, in the order given, whose east and north
            // averages are both valid; if there is none, both surface properties keep their
            // default values.
            var firstReacord = Bins.FirstOrDefault(s => s.VelocityNorthAvg.IsValid && s.VelocityEastAvg.IsValid);
            if (firstReacord != null)
            {

                //Use First Valid Bin
                var east = firstReacord.VelocityEastAvg;
                var north = firstReacord.VelocityNorthAvg;

                // The X of the result becomes the transverse component and Y the longitudinal one.
                var result = CellRotation.RotateCell(Angle.Empty, VesselHeading, east.MetresPerSecond, north.MetresPerSecond, true);

                SurfaceVelocityTransverse = Speed.FromMetersPerSecond(result.X);
                SurfaceVelocityLongitudinal = Speed.FromMetersPerSecond(result.Y);
            }

            //Calc Water Column Velocities
            var validBins = Bins.Where(s=>s.VelocityNorthAvg.IsValid && s.VelocityEastAvg.IsValid);
            // Bins with either component invalid are left out, and with none left the water-column
            // properties keep their defaults.
            if (validBins.Any())
            {
                // For example, valid bins with east 0.2 and 0.4 m/s and north 0.1 and 0.3 m/s
                // average to east 0.3 and north 0.2 before rotation.
                var eastAvg = validBins.Average(s => s.VelocityEastAvg.MetresPerSecond);
                var northAvg = validBins.Average(s => s.VelocityNorthAvg.MetresPerSecond);
                var wcResult = CellRotation.RotateCell(Angle.Empty, VesselHeading, eastAvg, northAvg, true);
                WaterColumnVelocityTransverse = Speed.FromMetersPerSecond(wcResult.X);
                WaterColumnVelocityLongitudinal = Speed.FromMetersPerSecond(wcResult.Y);
            }
        }

        /// <summary>
        /// Each processing bin becomes a ProfileRecord through ProfileRecord.Create, which receives
        /// the sample time and vesselAvgVelocity.
        /// </summary>
        internal ProfileStatus(Guid sourceId, DateTime utcTime, ContinuousProcessingProfile profile,
            Temperature temperature, Angle vesselHeading, Angle vesselCmg, Speed vesselSpeed, 
            Length waterDepth, List<RawSample> rawSamples, List<RawSample> rejected, ProcessingVelocity? vesselAvgVelocity)
            : this(sourceId, utcTime, profile.Location, profile.Bins.Select(t => ProfileRecord.Create(t, utcTime, vesselAvgVelocity)).ToList(), temperature, vesselHeading, vesselCmg, vesselSpeed, waterDepth, rawSamples, rejected)
        {
        }

        public Guid SourceId { get; }

        public DateTime SampleTime { get; }
        public Geographic2D Location { get; }
        public Speed SurfaceVelocityTransverse { get; set; }
        public Speed SurfaceVelocityLongitudinal { get; set; }
        public Speed WaterColumnVelocityTransverse { get; set; }
        public Speed WaterColumnVelocityLongitudinal { get; set; }
        public Temperature Temperature { get; }

        public Angle VesselHeading { get; set; }
        public Angle VesselCMG { get; set; }

        public Speed VesselSpeed { get; set; }
        public Length VesselHeave { get; set; }

        public Length WaterDepth { get; set; }

        public ProcessingVelocity? VesselProcessingVelocity { get; }

        /// <summary>
        /// Null when the caller passes no sample lists.
        /// </summary>
        public IReadOnlyList<RawSample> RawSamples { get; }
        public IReadOnlyList<RawSample>  RejectedSamples { get; }

        public IReadOnlyList<ProfileRecord> Bins { get; }
    }
}
