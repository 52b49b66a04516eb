/*
 * Handles ZDA sentences without publishing observations. Decode parses the sentence with the
 * strategy's latency and raw bytes, resets the stale-data monitor, forwards the message and
 * returns true. The Export attribute makes the class discoverable as an INmeaStrategy through MEF
 * composition.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    [Export(typeof(INmeaStrategy))]
    public class NmeaZdaStrategy : NmeaStrategy
    {
        public NmeaZdaStrategy(IUniqueName parent) : base(parent, "ZDA", typeof(NmeaZda))
        {
        }

        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("ZDA");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var nmeaMessage = new NmeaZda(systemTime, split) { Latency = Latency, Data = data };

            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(nmeaMessage);

            return true;
        }
    }
}
