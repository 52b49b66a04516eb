/*
 * Decodes VDR sentences about water current into speed, direction and two combined velocity
 * observations. Decode publishes all four together, and only when both the current speed and the
 * true current direction are valid. Otherwise nothing is published, but the stale-data monitor is
 * still reset and listeners are still notified. Observations are stamped with the systemTime
 * argument, not the sentence's ActualSystemTime.
 */
namespace ElleVo.IO.NmeaInput.Models
{
    #region

    using System;
    using Common.Interfaces;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;

    #endregion

    /// <summary>The nmea VDR strategy.</summary>
    public class NmeaVdrStrategy : NmeaStrategy
    {
        /// <summary>Initializes a new instance of the <see cref="NmeaVdrStrategy"/> class.</summary>
        /// <param name="parent">The parent.</param>
        public NmeaVdrStrategy(IUniqueName parent) : base(parent, "VDR", typeof(NmeaVdr))
        {
            // The speed child is keyed LongitudinalWater and the velocity children use the
            // WaterHorizontalVelocity and WaterLineareVelocity keys, the same keys the VBW
            // strategy gives its water children.
            CurrentSpeedDataSource = DataSource.AddChild<SpeedObservation>(
                "LongitudinalWater",
                "Current  Speed");
            CurrentVelocityHorizontal = DataSource.AddChild<VelocityHorizontalObservation>(
                "WaterHorizontalVelocity",
                "Horizontal Velocity");
            CurrentLinearVelocity = DataSource.AddChild<LinearVelocityObservation>(
                "WaterLineareVelocity",
                "Linear Velocity"); 
            // Registered with a key only and no display label, unlike the three other children.
            CurrentDirection = DataSource.AddChild<HeadingObservation>("CurrentDirection");
        }

        /// <summary>Gets the current speed data source.</summary>
        public DataSource<SpeedObservation> CurrentSpeedDataSource { get; }

        public DataSource<VelocityHorizontalObservation> CurrentVelocityHorizontal { get; }

        public DataSource<LinearVelocityObservation> CurrentLinearVelocity { get; }

        public DataSource<HeadingObservation> CurrentDirection { get; }

        /// <summary>The is match.</summary>
        /// <param name="fields">The fields.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsMatch(string[] fields)
        {
            // Matches on the suffix of the first field only; fields must have at least one
            // element.
            return fields[0].EndsWith("VDR");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var vdr = new NmeaVdr(systemTime, split) { Latency = Latency, Data = data };
            // Because the checks are nested, a valid speed with an invalid direction publishes
            // nothing, not even the speed alone.
            if (vdr.CurrentSpeed.IsValid)
            {
                if (vdr.TrueCurrentDirection.IsValid)
                {
                    CurrentSpeedDataSource.Publish(new SpeedObservation(systemTime, vdr.CurrentSpeed));
                    CurrentDirection.Publish(new HeadingObservation(systemTime, vdr.TrueCurrentDirection));
                    // These velocities are built from speed and true direction with no reference
                    // frame argument, unlike the body-frame components in VBW.
                    CurrentVelocityHorizontal.Publish(
                        new VelocityHorizontalObservation(
                            systemTime,
                            vdr.CurrentSpeed,
                            vdr.TrueCurrentDirection));
                    CurrentLinearVelocity.Publish(
                        new LinearVelocityObservation(
                            systemTime,
                            vdr.CurrentSpeed,
                            vdr.TrueCurrentDirection));
                }
            }

            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(vdr);

            return true;
        }
    }
}
