/*
 * Parses a text depth report: the byte range is decoded as UTF-8, characters at indices 1–2 become
 * DestinationId, those at 3–4 SourceId, and everything from index 5 is read as a depth in metres.
 */
using System;
using System.Globalization;
using ElleVo.Common.Units;
using ElleVo.NavViewCore.Observations;

namespace ElleVo.IO.Lodestar.Models
{
    public class DigiquartzDepthReport : DataSentence
    {
        public DigiquartzDepthReport(TimeSpan sysTime, byte[] buffer, int offset, int count) : base(sysTime)
        {
            this.SystemTime = sysTime;

            // %D1PSR15149294
            var str = System.Text.Encoding.UTF8.GetString(buffer, offset, count);
            DestinationId = str.Substring(1, 2);
            SourceId = str.Substring(3, 2);
            // Parsed with the invariant culture; text shorter than five characters or not numeric
            // throws.
            Depth = Length.FromMetres(double.Parse(str.Substring(5), CultureInfo.InvariantCulture));
        }

        public string DestinationId { get; set; }
        public string SourceId { get; set; }
        public Length Depth { get; set; }
    }

}
