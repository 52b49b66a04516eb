/*
 * Common base for these PD6 sentences, adding only the bottom-tracking flag. The string
 * constructor ignores its message.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public class TrdiPD6Sentence : DataSentence
    {
        public TrdiPD6Sentence(TimeSpan systemTime) : base(systemTime)
        {
        }

        public TrdiPD6Sentence(TimeSpan systemTime, string message) : base(systemTime)
        {
        }

        public bool IsBottomTracking { get; set; }
    }
}
