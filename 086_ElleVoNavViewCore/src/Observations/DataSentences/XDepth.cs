/*
 * Decodes a depth sentence whose header ends in XDEPTH into a UTC time of day, a depth and a depth
 * standard deviation, and offers the result as an elevation observation. FormatXDepth writes the
 * outgoing form.
 */
using System;
using System.Globalization;
using ElleVo.Common.Time;
using ElleVo.Common.Units;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class XDepth : DataSentence
    {
        public XDepth(TimeSpan sysTime, byte[] buffer, int offset, int count)
            : base(sysTime)
        {
            SystemTime = sysTime;
            // Splitting on ',' and '*' puts the checksum into its own trailing field.
            Decode(System.Text.Encoding.UTF8.GetString(buffer, offset, count).Split(',', '*'));
        }

        public XDepth(TimeSpan sysTime, string[] fields)
            : base(sysTime)
        {
        }

        private void Decode(string[] fields)
        {
            if (fields.Length < 5)
                throw new ArgumentOutOfRangeException();

            if (!fields[0].EndsWith("XDEPTH"))
                throw new ArgumentException();

            // This uses the same hhmmss.sss layout as PsimSsb, so "123456.5" gives 12:34:56.500; a
            // field of five characters or fewer leaves UtcTimeOfDay at zero.
            if (fields[1].Length > 5)
            {
                var hours = int.Parse(fields[1].Substring(0, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                var mins = int.Parse(fields[1].Substring(2, 2), NumberStyles.Any, CultureInfo.InvariantCulture);
                var secs = double.Parse(fields[1].Substring(4), NumberStyles.Any, CultureInfo.InvariantCulture);
                var seconds = (int)secs;
                var milliseconds = (int)((secs - seconds) * 1000);
                UtcTimeOfDay = new TimeSpan(0, hours, mins, seconds, milliseconds);
            }

            // Depth and standard deviation are both required; empty or non-numeric text throws
            // FormatException.
            Depth = Length.FromMetres(double.Parse(fields[2], CultureInfo.InvariantCulture));
            DepthStdDev = Length.FromMetres(double.Parse(fields[3], CultureInfo.InvariantCulture));
        }

        public DateTime MessageUtc
        {
            get { return TimeController.UtcDateTimeFromUtcTimeOfDay(UtcTimeOfDay); }
        }

        public TimeSpan UtcTimeOfDay { get; private set; }

        public Length Depth { get; private set; }

        public Length DepthStdDev { get; private set; }

        public ElevationObservation GetElevationObservation(bool useMessageTime)
        {
            // With useMessageTime, the stamp comes from the sentence's own UTC converted by
            // TimeController; otherwise ActualSystemTime is used. Depth is inverted to give the
            // elevation.
            return new ElevationObservation(
                useMessageTime ? TimeController.SystemFromUtc(MessageUtc) : ActualSystemTime, Depth.Inverse(),
                DepthStdDev);
        }

        public static string FormatXDepth(DateTime utcTime, Length depth, Length? stdDev)
        {
            // A null standard deviation leaves its field empty. The comma before '*' adds one more
            // empty field, so the split text has six fields.
            var s1 = stdDev.HasValue ? $"{stdDev.Value.Metres:F3}" : "";
            var msg = new System.Text.StringBuilder(string.Format("$XDEPTH,{0:HHmmss.fff},{1:F3},{2},*",
                utcTime,
                depth.Metres,
                s1)
                );
            msg.AppendLine(NmeaSentence.GetChecksum(msg.ToString()));
            return msg.ToString();
        }
    }
}
