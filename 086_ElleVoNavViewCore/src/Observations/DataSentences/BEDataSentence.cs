/*
 * Marks an earth-referenced velocity sentence tagged ":BE" as bottom tracking, after the base
 * constructor has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":BE")]
    public class BEDataSentence : TrdiPD6EarthReferencedVelocity
    {
        public BEDataSentence(TimeSpan systemTime, string[] message) : base(systemTime, message)
        {
            IsBottomTracking = true;
        }
    }
}
