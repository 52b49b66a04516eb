using ElleVo.Common.Interfaces;
using ElleVo.NavViewCore.Observations;
using ElleVo.NavViewCore.Observations.DataSentences;
using System;

namespace ElleVo.IO.NmeaInput.Models
{
    /// <summary>
    /// Reassembles multi-part GSV sentences into one NmeaGsv before notifying subscribers.
    /// </summary>
    public class NmeaGsvStrategy : NmeaStrategy
    {
        private int messagesDecoded;


        public NmeaGsvStrategy(IUniqueName parent)
            : base(parent, "GSV", typeof(NmeaGsv))
        {
            // GSV arrives less often than the other sentences; 0.2 sets the expected rate for the
            // stale data check.
            ExpectedUpdateFrequency = 0.2;
        }


        public NmeaGsv NmeaGsv { get; private set; }

        public NmeaGsv FullGsv { get; private set; }


        public override bool IsMatch(string[] fields)
        {
            return fields[0].EndsWith("GSV");
        }


        public override bool Decode(TimeSpan systemTime, string[] split, byte[] data)
        {
            string tid = split[0].Substring(1, 2);
            int totalMsg = int.Parse(split[1]);
            int msgNo = int.Parse(split[2]);

            // A null accumulator means the previous group finished, and a first part always
            // starts a new group.
            if (null == NmeaGsv || 1 == msgNo) // Starting a new GSV message.
            {
                FullGsv = null;

                messagesDecoded = 0;
                NmeaGsv = new NmeaGsv(systemTime)
                {
                    Latency = Latency,
                    Data = data,
                    TalkerId = tid,
                    Constellation = NmeaGsv.GetConstellation(tid)
                };

            }

            // Check for out of order messages - only process message n when n-1th has been processed.
            if (msgNo - 1 == messagesDecoded)
            {
                NmeaGsv.AddMessage(split);
                ++messagesDecoded;
            }

            // Example: with totalMsg 3, parts 1, 2, 3 in order complete the group; a missing part
            // 2 never completes it.
            if (messagesDecoded == totalMsg) // GSV message complete
            {
                StaleDataMonitor.PetTheDog();

                NotifyNewDataSentence(NmeaGsv);

                // FullGsv keeps the last complete group while the next one is assembled.
                FullGsv = NmeaGsv;
                NmeaGsv = null;
                messagesDecoded = 0;
            }

            return true;
        }
    }
}
