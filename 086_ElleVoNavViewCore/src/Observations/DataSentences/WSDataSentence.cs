/*
 * Marks a ship-referenced velocity sentence tagged ":WS" as not bottom tracking, after the base
 * has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":WS")]
    public class WSDataSentence : TrdiPD6ShipReferencedVelocity
    {
        public WSDataSentence(TimeSpan systemTime, string[] message) : base(systemTime, message)
        {
            IsBottomTracking = false;
        }
    }
}
