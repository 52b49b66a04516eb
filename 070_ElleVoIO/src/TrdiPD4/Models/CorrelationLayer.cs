/*
 * Splits one space-separated row and reads its first four tokens as per-beam correlation bytes,
 * each set to null when the helper judges that field invalid.
 */
using ElleVo.Common.Units;
using System;

namespace ElleVo.IO.TrdiPD4.Models
{
    public class CorrelationLayer
    {
        public CorrelationLayer(string data)
        {
            // Runs of spaces collapse, so index 0 is the first non-blank token whatever the
            // padding.
            var fields = data.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            Beam1Correlation = AsciiEnsembleHelpers.ParseByteWithInvalidCheck(fields, 0);
            Beam2Correlation = AsciiEnsembleHelpers.ParseByteWithInvalidCheck(fields, 1);
            Beam3Correlation = AsciiEnsembleHelpers.ParseByteWithInvalidCheck(fields, 2);
            Beam4Correlation = AsciiEnsembleHelpers.ParseByteWithInvalidCheck(fields, 3);
        }

        public byte? Beam1Correlation { get; }
        public byte? Beam2Correlation { get; }
        public byte? Beam3Correlation { get; }
        public byte? Beam4Correlation { get; }
    }
}
