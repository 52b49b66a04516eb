/*
 * Marks an instrument-referenced velocity sentence tagged ":BI" as bottom tracking, after the base
 * constructor has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":BI")]
    public class BIDataSentence : TrdiPD6InstrumentReferencedVelocity
    {
        public BIDataSentence(TimeSpan systemTime, string[] message) : base(systemTime, message)
        {
            IsBottomTracking = true;
        }
    }
}
