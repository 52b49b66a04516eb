/*
 * Recognises AIS sentences whose first field ends in AIVDM or AIVDO, wraps each one in an
 * AisDataSentence, calls StaleDataMonitor.PetTheDog and raises the new-sentence notification.
 */
using System;
using ElleVo.NavViewCore.Observations;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    class AisStrategy : NmeaStrategy
    {
        public AisStrategy(IUniqueName parent) :
            base(parent, "AIS", typeof(AisDataSentence))
        {
        }

        public override bool IsMatch(string[] fields)
        {
            // Matches on the suffix, so a prefixed first field such as "!AIVDM" also qualifies; at
            // least one field is expected.
            return (fields[0].EndsWith("AIVDM") || fields[0].EndsWith("AIVDO"));
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var decoded = new AisDataSentence(systemTime, split, data);
            StaleDataMonitor.PetTheDog();
            NotifyNewDataSentence(decoded);
            // Returns true for every sentence handed to it; no field is checked here.
            return true;
        }
    }
}
