/*
 * Marks an earth-referenced range sentence tagged ":BD" as bottom tracking, after the base
 * constructor has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":BD")]
    public class BDDataSentence : TrdiPD6EarthReferencedRange
    {
        public BDDataSentence(TimeSpan systemTime,string[] message) : base(systemTime, message)
        {
            IsBottomTracking = true;
        }
    }
}
