/*
 * Common base for TSS sentences, tagged as providing heading-roll-pitch and heave observation
 * types; it only passes the system time on.
 */
using ElleVo.NavViewCore.Observations;
using System;

namespace ElleVo.IO.Tss.DataSentences
{
    [ObservationTypes(ObservationType.HeadingRollPitch | ObservationType.Heave)]
    public abstract class TssDataSentence : DataSentence
    {
        protected TssDataSentence(TimeSpan systemTime): base(systemTime)
        {
        }
    }
}
