/*
 * Decodes a UTC input sentence whose field 2 uses hhmmss, one separator and a fraction. For
 * example, "083015.250000" gives 08:30:15 and 250000 / 1000 = 250 ms, with a day part of 0. A
 * malformed or short field throws out of the constructor.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.IxBlueIns.DataSentences
{
    public class IxSeaUtcDataSentence : NmeaSentence
    {
        public enum MessageFields { Header, SubType, Utc, MaxLength };

        public const string Header = "UTCIN_";

        public IxSeaUtcDataSentence(TimeSpan systemTime, string[] split) : base(systemTime)
        {
            int hh = 0;
            int mm = 0;
            int ss = 0;
            int ff = 0;

            hh = int.Parse(split[(int)MessageFields.Utc].Substring(0, 2));
            mm = int.Parse(split[(int)MessageFields.Utc].Substring(2, 2));
            ss = int.Parse(split[(int)MessageFields.Utc].Substring(4, 2));
            ff = int.Parse(split[(int)MessageFields.Utc].Substring(7)) / 1000;
            Utc = new TimeSpan(0, hh, mm, ss, ff);
        }

        public TimeSpan Utc { get; protected set; }
    }
}
