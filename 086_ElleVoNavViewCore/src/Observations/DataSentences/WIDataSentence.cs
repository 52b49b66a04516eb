/*
 * Marks an instrument-referenced velocity sentence tagged ":WI" as not bottom tracking, after the
 * base constructor has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":WI")]
    public class WIDataSentence : TrdiPD6InstrumentReferencedVelocity
    {
        public WIDataSentence(TimeSpan systemTime, string[] message) : base(systemTime, message)
        {
            IsBottomTracking = false;
        }
    }
}
