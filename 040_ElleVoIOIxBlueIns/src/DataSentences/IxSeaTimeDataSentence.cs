/*
 * Decodes a time sentence whose field 2 is laid out as hhmmss, one separator character, then a
 * fraction. For example, "123456.789000" gives 12 h 34 min 56 s, and 789000 / 1000 = 789 ms. A
 * field shorter than eight characters, or containing non-digits, throws to the caller.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaTimeDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, Time, MaxLength };

        public const string Header = "TIME__";

        public IxSeaTimeDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            int hh = 0;
            int mm = 0;
            int ss = 0;
            int ff = 0;

            hh = int.Parse(split[(int)MessageFields.Time].Substring(0, 2));
            mm = int.Parse(split[(int)MessageFields.Time].Substring(2, 2));
            ss = int.Parse(split[(int)MessageFields.Time].Substring(4, 2));
            ff = int.Parse(split[(int)MessageFields.Time].Substring(7)) / 1000;
            ValidityTime = new TimeSpan(0, hh, mm, ss, ff);
        }

        public TimeSpan ValidityTime { get; protected set; }
    }
}
