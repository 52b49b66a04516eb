/*
 * Pulls a temperature out of a sensor reading's semicolon-separated field and formats it as the
 * reading's measurement text.
 */
using System;
using System.Globalization;

namespace ElleVo.Acoustics.Models
{
    public class TemperatureData : SensorData
    {
        public TemperatureData(DateTime timestamp, Parameter parameter, string address)
            : base(timestamp, parameter, address)
        {
            var toks = parameter.Field.Split(new char[] { ';' });
            foreach (var tok in toks)
            {
                // Every token starting with "T" is parsed after that letter, and the last one
                // wins.
                if (tok.StartsWith("T"))
                {
                    this.Temperature = double.Parse(tok.Substring(1), CultureInfo.InvariantCulture);
                }
            }
        }

        public double Temperature { get; set; }

        public override string Measurement
        {
            // Rounds to one decimal, so 21.46 shows as "Temperature 21.5".
            get { return string.Format("Temperature {0:0.0}", Temperature); }
        }
    }
}
