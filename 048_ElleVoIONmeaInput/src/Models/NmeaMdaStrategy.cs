/*
 * Decodes MDA sentences into wind, temperature and humidity observations. The constructor adds
 * nine child sources directly under the strategy's DataSource. Decode builds an NmeaMda from the
 * fields and publishes each value only when it is valid, and adds two combined wind velocity
 * observations when both speed and angle are valid. Every observation is stamped with the
 * systemTime passed to Decode. Each call ends by resetting the stale-data monitor and notifying
 * listeners, and returns true.
 */
namespace ElleVo.IO.NmeaInput.Models
{
    #region

    using System;
    using Common.Extensions;
    using Common.Interfaces;
    using NavViewCore.Observations;
    using NavViewCore.Observations.DataSentences;

    #endregion

    public class NmeaMdaStrategy : NmeaStrategy
    {
        #region Constructors

        public NmeaMdaStrategy(IUniqueName parent) : base(parent, "MDA", typeof(NmeaMda))
        {
            WindSpeedDataSource = DataSource.AddChild<SpeedObservation>("WindSpeed", "Wind Speed");
            WindAngleDataSource = DataSource.AddChild<AngleObservation>("WindAngle", "Wind Angle");
            LinearVelocityDataSource = DataSource.AddChild<LinearVelocityObservation>("LinearVelocity", "Linear Velocity");
            VelocityHorizontalDataSource = DataSource.AddChild<VelocityHorizontalObservation>(
                "VelocityHorizontal",
                "Linear Horizontal");

            AirTemperatureDataSource = DataSource.AddChild<TemperatureObservation>("AirTemperature", "Air Temperature");
            WaterTemperatureDataSource = DataSource.AddChild<TemperatureObservation>(
                "WaterTemperature",
                "Water Temperature");
            DewPointDataSource = DataSource.AddChild<TemperatureObservation>("DewPoint", "Dew Point");
            RelativeHumidityDataSource = DataSource.AddChild<DoubleObservation>(
                "RelativeHumidity",
                "Relative Humidity");
            AbsoluteHumidityDataSource = DataSource.AddChild<DoubleObservation>(
                "AbsoluteHumidity",
                "Absolute Humidity");
        }

        #endregion

        #region Public Properties
        /// <summary>
        /// These source properties have public setters, so a caller can replace a source after
        /// construction; Decode publishes to whichever instance is set at that moment.
        /// </summary>
        public DataSource<TemperatureObservation> AirTemperatureDataSource { get; set; }

        public DataSource<TemperatureObservation> WaterTemperatureDataSource { get; set; }

        public DataSource<TemperatureObservation> DewPointDataSource { get; set; }

        public DataSource<DoubleObservation> RelativeHumidityDataSource { get; set; }

        public DataSource<DoubleObservation> AbsoluteHumidityDataSource { get; set; }

        public DataSource<AngleObservation> WindAngleDataSource { get; set; }

        public DataSource<SpeedObservation> WindSpeedDataSource { get; set; }

        public DataSource<LinearVelocityObservation> LinearVelocityDataSource { get; set; }

        public DataSource<VelocityHorizontalObservation> VelocityHorizontalDataSource { get; set; }
        #endregion

        #region Public Member Functions
        /// <summary>The is match.</summary>
        /// <param name="fields">The fields.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool IsMatch(string[] fields)
        {
            // Matches on the suffix of the first field only; fields must have at least one
            // element.
            return fields[0].EndsWith("MDA");
        }

        /// <summary>The decode.</summary>
        /// <param name="systemTime"></param>
        /// <param name="split">The split.</param>
        /// <param name="data">The data.</param>
        /// <returns>The <see cref="bool"/>.</returns>
        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var mda = new NmeaMda(systemTime, split) { Latency = Latency, Data = data };

            // Publish Ln data sentances
            if (mda.WindSpeed.IsValid)
            {
                WindSpeedDataSource.Publish(new SpeedObservation(systemTime, mda.WindSpeed));
            }

            if (mda.WindAngle.IsValid)
            {
                WindAngleDataSource.Publish(new AngleObservation(systemTime, mda.WindAngle));
            }

            // Wind speed and angle are published only when valid, like the temperature
            // and humidity fields below, so empty fields do not reach listeners.
            if (mda.WindSpeed.IsValid && mda.WindAngle.IsValid)
            {
                // Both velocity forms are built from wind speed and wind angle with
                // default(ReferenceFrame) rather than a named frame such as Body.
                LinearVelocityDataSource.Publish(
                    new LinearVelocityObservation(systemTime, default(ReferenceFrame), mda.WindSpeed, mda.WindAngle));
                VelocityHorizontalDataSource.Publish(
                    new VelocityHorizontalObservation(systemTime, default(ReferenceFrame), mda.WindSpeed, mda.WindAngle));
            }

            // Each temperature is checked and published on its own, so a missing dew point does
            // not hold back air or water temperature.
            if (mda.AirTemperature.IsValid)
            {
                AirTemperatureDataSource.Publish(new TemperatureObservation(systemTime, mda.AirTemperature));
            }

            if (mda.WaterTemperature.IsValid)
            {
                WaterTemperatureDataSource.Publish(new TemperatureObservation(systemTime, mda.WaterTemperature));
            }

            if (mda.DewPoint.IsValid)
            {
                DewPointDataSource.Publish(new TemperatureObservation(systemTime, mda.DewPoint));
            }

            // Humidity is checked by calling IsValid() as a method, not by reading an IsValid
            // property, and is published as a plain DoubleObservation.
            if (mda.RelativeHumidity.IsValid())
            {
                RelativeHumidityDataSource.Publish(new DoubleObservation(systemTime, mda.RelativeHumidity));
            }

            if (mda.AbsoluteHumidity.IsValid())
            {
                AbsoluteHumidityDataSource.Publish(new DoubleObservation(systemTime, mda.AbsoluteHumidity));
            }

            // Reached for every sentence, so an MDA sentence with every field invalid still resets
            // the monitor and notifies listeners.
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(mda);
            return true;
        }

        #endregion
    }
}
