/*
 * Marks a ship-referenced velocity sentence tagged ":BS" as bottom tracking, after the base
 * constructor has parsed its fields.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    [DataSentenceDescriptor(":BS")]
    public class BSDataSentence : TrdiPD6ShipReferencedVelocity
    {
        public BSDataSentence(TimeSpan systemTime, string[] message) : base(systemTime, message)
        {
            IsBottomTracking = true;
        }
    }
}
