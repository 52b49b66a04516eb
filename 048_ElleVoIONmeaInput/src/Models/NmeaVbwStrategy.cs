/*
 * Decodes VBW sentences carrying water-referenced and ground-referenced speeds. The constructor
 * creates three parent sources, WaterSpeed, GroundSpeed and Stern, with children under each. For
 * each water or ground pair, Decode publishes each longitudinal and transverse speed on its own
 * when valid. When both parts of a pair are valid it adds two combined body-frame velocity
 * observations. Stern speeds need both a validity flag and the value's own IsValid. Every
 * observation carries the sentence's ActualSystemTime, and each call resets the stale-data
 * monitor, notifies listeners and returns true.
 */
namespace ElleVo.IO.NmeaInput.Models
{
    #region

    using System;
    using Common.Interfaces;
    using Common.Units;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;

    #endregion

    public class NmeaVbwStrategy : NmeaStrategy
    {
        #region Constructors

        /// <summary>Initializes a new instance of the <see cref="NmeaVbwStrategy"/> class.</summary>
        /// <param name="parent">The factory.</param>
        public NmeaVbwStrategy(IUniqueName parent) : base(parent, "VBW", typeof(NmeaVbw))
        {
            // Water and ground children get distinct keys (LongitudinalWater against
            // LongitudinalGround and so on), while both display labels read the same, such as
            // "Longitudinal Speed".
            var waterSpeeds = DataSource.AddChild("WaterSpeed", "Water Speed");
            LongintudinalWaterSpeedDataSource = waterSpeeds.AddChild<SpeedObservation>(
                "LongitudinalWater",
                "Longitudinal Speed");
            TransverseWaterSpeedDataSource =
                waterSpeeds.AddChild<SpeedObservation>("TransverseWater", "Transverse Speed");
            WaterVelocityHorizontalDataSource = waterSpeeds.AddChild<VelocityHorizontalObservation>(
                "WaterHorizontalVelocity",
                "Horizontal Velocity");
            WaterLinearVelocityDataSource = waterSpeeds.AddChild<LinearVelocityObservation>(
                "WaterLineareVelocity",
                "Linear Velocity");

            var groundSpeeds = DataSource.AddChild("GroundSpeed", "Ground Speed");
            LongintudinalGroundSpeedDataSource = groundSpeeds.AddChild<SpeedObservation>(
                "LongitudinalGround",
                "Longitudinal Speed");
            TransverseGroundSpeedDataSource = groundSpeeds.AddChild<SpeedObservation>(
                "TransverseGround",
                "Transverse Speed");

            GroundVelocityHorizontalDataSource = groundSpeeds.AddChild<VelocityHorizontalObservation>(
                "GroundHorizontalVelocity",
                "Horizontal Velocity");
            GroundLinearVelocityDataSource = groundSpeeds.AddChild<LinearVelocityObservation>(
                "GroundLineareVelocity",
                "Linear Velocity");

            var stern = DataSource.AddChild("Stern", "Stern");
            SternTransverseGroundSpeedDataSource = stern.AddChild<SpeedObservation>(
                "TransverseGroundSpeed",
                "Transverse Ground Speed");
            SternTraverseWaterSpeedDataSource = stern.AddChild<SpeedObservation>(
                "TransverseWaterSpeed",
                "Transverse Water Speed");
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>Gets the longitudinal water speed data source.</summary>
        public DataSource<SpeedObservation> LongintudinalWaterSpeedDataSource { get; }

        public DataSource<SpeedObservation> TransverseWaterSpeedDataSource { get; }

        /// <summary>
        /// Gets a VelocityHorizontalObservation in the body frame, built with the transverse water
        /// speed passed before the longitudinal one.
        /// </summary>
        public DataSource<VelocityHorizontalObservation> WaterVelocityHorizontalDataSource { get; }

        /// <summary>
        /// Gets the same water pair as a three-part linear velocity whose last part is Speed.Zero.
        /// </summary>
        public DataSource<LinearVelocityObservation> WaterLinearVelocityDataSource { get; }

        public DataSource<SpeedObservation> LongintudinalGroundSpeedDataSource { get; }

        public DataSource<SpeedObservation> TransverseGroundSpeedDataSource { get; }

        public DataSource<VelocityHorizontalObservation> GroundVelocityHorizontalDataSource { get; }

        public DataSource<LinearVelocityObservation> GroundLinearVelocityDataSource { get; }

        public DataSource<SpeedObservation> SternTraverseWaterSpeedDataSource { get; }

        public DataSource<SpeedObservation> SternTransverseGroundSpeedDataSource { get; }

        #endregion Public Properties

        #region Public Methods

        /// <summary>The is match.</summary>
        /// <param name="fields">The fields.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsMatch(string[] fields)
        {
            // Matches on the suffix of the first field only; fields must have at least one
            // element.
            return fields[0].EndsWith("VBW");
        }

        /// <summary>The decode.</summary>
        /// <param name="systemTime"></param>
        /// <param name="split">The split.</param>
        /// <param name="data">The data.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var vbw = new NmeaVbw(systemTime, split) { Latency = Latency, Data = data };

            if (vbw.LongitudinalWaterSpeed.IsValid)
            {
                LongintudinalWaterSpeedDataSource.Publish(
                    new SpeedObservation(vbw.ActualSystemTime, vbw.LongitudinalWaterSpeed));
            }

            if (vbw.TransverseWaterSpeed.IsValid)
            {
                TransverseWaterSpeedDataSource.Publish(
                    new SpeedObservation(vbw.ActualSystemTime, vbw.TransverseWaterSpeed));
            }

            // Both combined water observations need both water parts, so a sentence with only a
            // longitudinal speed yields one SpeedObservation and no velocity.
            if (vbw.LongitudinalWaterSpeed.IsValid && vbw.TransverseWaterSpeed.IsValid)
            {
                // Arguments go in transverse-then-longitudinal order, the same order the ground
                // block uses.
                WaterVelocityHorizontalDataSource.Publish(
                    new VelocityHorizontalObservation(
                        vbw.ActualSystemTime,
                        ReferenceFrame.Body,
                        vbw.TransverseWaterSpeed,
                        vbw.LongitudinalWaterSpeed));
            }

            if (vbw.LongitudinalWaterSpeed.IsValid && vbw.TransverseWaterSpeed.IsValid)
            {
                // Speed.Zero fills the third part, since only two water speeds are decoded.
                WaterLinearVelocityDataSource.Publish(
                    new LinearVelocityObservation(
                        vbw.ActualSystemTime,
                        ReferenceFrame.Body,
                        vbw.TransverseWaterSpeed,
                        vbw.LongitudinalWaterSpeed,
                        Speed.Zero));
            }

            if (vbw.LongitudinalGroundSpeed.IsValid)
            {
                LongintudinalGroundSpeedDataSource.Publish(
                    new SpeedObservation(vbw.ActualSystemTime, vbw.LongitudinalGroundSpeed));
            }

            if (vbw.TransverseGroundSpeed.IsValid)
            {
                TransverseGroundSpeedDataSource.Publish(
                    new SpeedObservation(vbw.ActualSystemTime, vbw.TransverseGroundSpeed));
            }

            // Same pairing rule as for water: both ground parts must be valid before either
            // combined ground observation is published.
            if (vbw.LongitudinalGroundSpeed.IsValid && vbw.TransverseGroundSpeed.IsValid)
            {
                GroundVelocityHorizontalDataSource.Publish(
                    new VelocityHorizontalObservation(
                        vbw.ActualSystemTime,
                        ReferenceFrame.Body,
                        vbw.TransverseGroundSpeed,
                        vbw.LongitudinalGroundSpeed));
            }

            if (vbw.LongitudinalGroundSpeed.IsValid && vbw.TransverseGroundSpeed.IsValid)
            {
                // Built like the water linear velocity: body frame, transverse before
                // longitudinal, and Speed.Zero as the third part.
                GroundLinearVelocityDataSource.Publish(
                    new LinearVelocityObservation(
                        vbw.ActualSystemTime,
                        ReferenceFrame.Body,
                        vbw.TransverseGroundSpeed,
                        vbw.LongitudinalGroundSpeed,
                        Speed.Zero));
            }

            // Two checks guard each stern speed, first the sentence's validity flag for that field
            // and then the parsed value's IsValid; if either is false, that observation is not
            // published.
            if (vbw.SternTransverseGroundSpeedValidity)
            {
                if (vbw.SternTransverseGroundSpeed.IsValid)
                {
                    SternTransverseGroundSpeedDataSource.Publish(
                        new SpeedObservation(vbw.ActualSystemTime, vbw.SternTransverseGroundSpeed));
                }
            }

            if (vbw.SternTransverseWaterSpeedValidity)
            {
                if (vbw.SternTransverseWaterSpeed.IsValid)
                {
                    SternTraverseWaterSpeedDataSource.Publish(
                        new SpeedObservation(vbw.ActualSystemTime, vbw.SternTransverseWaterSpeed));
                }
            }

            // Runs even when nothing was published, so a VBW sentence with every field empty still
            // marks the input as fresh.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(vbw);
            return true;
        }

        #endregion Public Methods
    }
}
