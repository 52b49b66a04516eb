/*
 * Marks an earth-referenced velocity sentence tagged ":WE" as not bottom tracking, after the base
 * has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":WE")]
    public class WEDataSentence : TrdiPD6EarthReferencedVelocity
    {
        public WEDataSentence(TimeSpan systemTime,string[] message) : base(systemTime, message)
        {
            IsBottomTracking = false;
        }
    }
}
