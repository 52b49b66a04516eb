/*
 * Marks an earth-referenced range sentence tagged ":WD" as not bottom tracking, after the base
 * constructor has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":WD")]
    public class WDDataSentence : TrdiPD6EarthReferencedRange
    {
        public WDDataSentence(TimeSpan systemTime, string[] message) : base(systemTime, message)
        {
            IsBottomTracking = false;
        }
    }
}
