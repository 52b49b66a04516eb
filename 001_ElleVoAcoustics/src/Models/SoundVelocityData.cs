/*
 * Pulls the sound velocity out of a sensor reading's semicolon-separated field and exposes it as
 * the reading's measurement text.
 */
using ElleVo.Common.Units;
using System;
using System.Globalization;

namespace ElleVo.Acoustics.Models
{
    public class SoundVelocityData : SensorData
    {
        public SoundVelocityData(DateTime timestamp, Parameter parameter, string address)
            : base(timestamp, parameter, address)
        {
            var toks = parameter.Field.Split(new char[] { ';' });
            foreach (var tok in toks)
            {
                // Every token starting with "SV" is parsed, so the last one wins; with none,
                // SoundVelocity keeps its default value.
                if (tok.StartsWith("SV"))
                {
                    this.SoundVelocity = Speed.FromMetersPerSecond(double.Parse(tok.Substring(2), CultureInfo.InvariantCulture));
                }
            }
        }

        public Speed SoundVelocity { get; set; }

        public override string Measurement
        {
            get { return SoundVelocity.ToString(); }
        }
    }
}
