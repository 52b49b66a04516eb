/*
 * Stores one timestamped Temperature with an optional accuracy and interpolates linearly between
 * samples, carrying this sample's accuracy into the result.
 */
namespace ElleVo.NavViewCore.Observations
{
    using System.ComponentModel;
    using Common.Time;
    using System;
    using Common.Units;
    using ViewModels;

    [DisplayName("Temperature")]
    [ObservationPrimaryPropertyType(typeof(Temperature))]
    public class TemperatureObservation : Observation, ILerp<TemperatureObservation>
    {
        public TemperatureObservation(TimeSpan systemTime,double temperature)
            : base(systemTime)
        {
            // A raw double is wrapped by the Temperature constructor. With this constructor and
            // the next, SigmaTemperature keeps its default.
            Temperature = new Temperature(temperature);
        }

        public TemperatureObservation(TimeSpan systemTime, Temperature temperature)
            : base(systemTime)
        {
            Temperature = temperature;
        }

        public TemperatureObservation(TimeSpan systemTime, Temperature temperature, Temperature sigma)
            : base(systemTime)
        {
            Temperature = temperature;
            SigmaTemperature = sigma;
        }

        public override string DisplayName { get { return LocalizedResources.Strings.Temperature; } }

        public Temperature Temperature { get; }

        [DisplayName("Temperature Accuracy")]
        public Temperature SigmaTemperature { get; set; }

        public override ObservationViewModel GetViewModel()
        {
            return new TemperatureObservationViewModel(this);
        }

        public TemperatureObservation Lerp(TemperatureObservation nextObs, TimeSpan time)
        {
            // E.g. stamps of 0 and 40 ticks with time 10 give 0.25, so a rise of 4 in temperature
            // adds 1 to this value.
            var temperatureDeltaSeconds = ((double)(time.Ticks - SystemTime.Ticks)) / (nextObs.SystemTime.Ticks - SystemTime.Ticks);
            var temperatureDelta = nextObs.Temperature - Temperature;
            var tempForTime = this.Temperature.Add(temperatureDelta * temperatureDeltaSeconds);
            // The accuracy is not interpolated: the result always gets this observation's
            // SigmaTemperature.
            return new TemperatureObservation(time, tempForTime, SigmaTemperature);
        }

        public override string ToString()
        {
            // Converts SystemTime through TimeController.UtcFromSystem here, where the other
            // observations format their UtcTime property.
            return $"{TimeController.UtcFromSystem(SystemTime).ToString("HH:mm:ss.fff")}: {Temperature}";
        }
    }
}
