/*
 * Handles SONDEP sentences without publishing any observation of its own. Each decode resets the
 * stale-data monitor, forwards the parsed message through NotifyNewDataSentence and returns true,
 * for any first field ending in SONDEP.
 */
using System;
using System.ComponentModel.Composition;
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;

namespace ElleVo.IO.NmeaInput.Models
{
    [Export(typeof(INmeaStrategy))]
    public class NmeaSonDepStrategy : NmeaStrategy
    {
        public NmeaSonDepStrategy(IUniqueName parent) : base(parent, "SONDEP", typeof(NmeaSonDep))
        {
        }

        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("SONDEP");
        }

        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            var nmeaMessage = new NmeaSonDep(systemTime, split) { Latency = Latency, Data = data };

            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(nmeaMessage);

            return true;
        }
    }
}
