/*
 * Decodes an MDA meteorological sentence into wind, air and water temperature, dew point and
 * humidity. True wind direction, wind speed in knots and air temperature are required and throw if
 * they fail to parse. Water temperature, dew point and both humidities use TryParse and keep their
 * defaults when empty. Pressure, magnetic direction and metres-per-second speed are not read, and
 * Decode sets neither Reference nor IsValid.
 */
namespace ElleVo.NavViewCore.Observations.DataSentences
{
    using System;
    using System.Linq;
    using ElleVo.Common.Units;
    using System.Globalization;
    using ElleVo.Geodetics;
    using ElleVo.NavViewCore.Observations.ViewModels;

    public class NmeaMda : NmeaSentence
    {
        public NmeaMda(TimeSpan systemTime)
          : base(systemTime)
        {
        }

        public NmeaMda(TimeSpan systemTime, string[] split)
          : this(systemTime)
        {
            this.Decode(split);
        }

        public Angle WindAngle { get; set; }

        public Speed WindSpeed { get; set; }

        public Temperature AirTemperature { get; set; }

        public Temperature WaterTemperature { get; set; }

        public Temperature DewPoint { get; set; }

        public double RelativeHumidity { get; set; }

        public double AbsoluteHumidity { get; set; }

        public WindReference Reference { get; set; }

        public bool IsValid { get; set; }

        public override DataSentenceViewModel ViewModel => new NmeaMdaViewModel(this);

        /// <summary>
        /// Members without explicit values number up from 0 in declaration order, so each name is
        /// its field index. Type is 0, AirTemperatureC 5, WaterTemperatureC 7,
        /// RelativeHumidityPercent 9, AbsoluteHumidityPercent 10, DewPointC 11, WindDirectionTrue
        /// 13, WindSpeedKnots 17 and MS 20, which makes ExpectedLength 21.
        /// </summary>
        private enum Field
        {
            Type,
            BarometricPressureInchesMercury,
            I,
            BarometricPressureBars,
            Bars,
            AirTemperatureC,
            AC,
            WaterTemperatureC,
            WC,
            RelativeHumidityPercent,
            AbsoluteHumidityPercent,
            DewPointC,
            DC,
            WindDirectionTrue,
            T,
            WindDiretionMagnetic,
            MG,
            WindSpeedKnots,
            N,
            WindSpeedMetresPerSecond,
            MS,

            ExpectedLength = MS + 1,
        }

        private void Decode(string[] split)
        {
            if (split.Length < (int)Field.MS)
            {
                throw new ArgumentOutOfRangeException($"{nameof(split)} must have at least {(int)Field.ExpectedLength + 1} parts - split is {split.Length}");
            }

            if (!split[0].EndsWith("MDA"))
            {
                throw new ArgumentException("invalid header");
            }

            // Field 13 holds the true wind direction; the magnetic direction in field 15 is
            // ignored.
            this.WindAngle = new Angle(double.Parse(split[(int)Field.WindDirectionTrue], NumberStyles.Any, CultureInfo.InvariantCulture));

            // Only the knots field is used; the metres-per-second value in field 19 is not read.
            var windSpeed = double.Parse(split[(int)Field.WindSpeedKnots], NumberStyles.Any, CultureInfo.InvariantCulture);

            this.WindSpeed = Speed.FromKnots(windSpeed);

            this.AirTemperature = Temperature.FromCelcius(double.Parse(split[(int)Field.AirTemperatureC], NumberStyles.Any, CultureInfo.InvariantCulture));

            // An empty water temperature field leaves WaterTemperature at its default rather than
            // throwing.
            if (double.TryParse(split[(int)Field.WaterTemperatureC], NumberStyles.Any, CultureInfo.InvariantCulture, out var waterTemperature))
            {
                this.WaterTemperature = Temperature.FromCelcius(waterTemperature);
            }

            if (double.TryParse(split[(int)Field.DewPointC], NumberStyles.Any, CultureInfo.InvariantCulture, out var dewPointC))
            {
                this.DewPoint = Temperature.FromCelcius(dewPointC);
            }

            // Humidities are stored as plain numbers, with no unit type.
            if (double.TryParse(split[(int)Field.RelativeHumidityPercent], NumberStyles.Any, CultureInfo.InvariantCulture, out var humidity))
            {
                this.RelativeHumidity = humidity;
            }

            if (double.TryParse(split[(int)Field.AbsoluteHumidityPercent], NumberStyles.Any, CultureInfo.InvariantCulture, out var absHumidity))
            {
                this.AbsoluteHumidity = absHumidity;
            }
        }
    }
}
