/*
 * Decodes GRS range-residual sentences and keeps the latest one in NmeaGrs. It refreshes the
 * stale-data monitor and forwards the sentence without publishing any observation streams of its
 * own.
 */
using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.NmeaInput.Models
{
    public class NmeaGrsStrategy : NmeaStrategy
    {
        public NmeaGrsStrategy(IUniqueName parent)
            : base(parent, "GRS", typeof(NmeaGrs))
        {
        }


        /// <summary>
        /// Replaced on every decode, so it holds only the most recent sentence.
        /// </summary>
        public NmeaGrs NmeaGrs { get; private set; }


        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("GRS");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            NmeaGrs = new NmeaGrs(systemTime, split)
            {
                Latency = Latency,
                Data = data
            };

            StaleDataMonitor.PetTheDog();

            NotifyNewDataSentence(NmeaGrs);
            return true;
        }
    }
}
