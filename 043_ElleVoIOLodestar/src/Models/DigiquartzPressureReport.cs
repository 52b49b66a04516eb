/*
 * Parses a text pressure report laid out like the depth report: UTF-8 text, destination id at
 * indices 1–2, source id at 3–4, and a number from index 5 onward that is paired with the caller's
 * pressure unit rather than a unit read from the text.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class DigiquartzPressureReport : DataSentence
    {
        public DigiquartzPressureReport(TimeSpan sysTime, byte[] buffer, int offset, int count, PressureUnit pressureUnit) : base(sysTime)
        {
            this.SystemTime = sysTime;

            // %D1PSR15149294
            var str = System.Text.Encoding.UTF8.GetString(buffer, offset, count);
            DestinationId = str.Substring(1, 2);
            SourceId = str.Substring(3, 2);
            // Throws on short or non-numeric text; parsing uses the invariant culture.
            Pressure = new Pressure(double.Parse(str.Substring(5), CultureInfo.InvariantCulture), pressureUnit);
        }

        public string DestinationId { get; set; }
        public string SourceId { get; set; }
        public Pressure Pressure { get; set; }
    }
}
