using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.IO.SimradEM3000Mru
{
    /// <summary>
    /// Decodes the 10-byte EM3000 attitude datagram into heading, pitch/roll and heave.
    /// </summary>
    public class EM3000MruDecodeStrategy : MruDecodeStrategy
    {
        public EM3000MruDecodeStrategy(IUniqueName parent) :
            base(parent, "EM3000", typeof(EM3000DataSentence))
        {
        }

        /// <summary>
        /// A frame of the wrong length or header, or one that the sensor flags invalid, is not
        /// decoded.
        /// </summary>
        public override bool Decode(TimeSpan systemTime, byte[] data)
        {
            if (!EM3000DataSentence.IsValidFrame(data))
            {
                return false;
            }

            var dataSentence = new EM3000DataSentence(systemTime, data)
            {
                Latency = Latency,
                Data = data,
                SigmaHeading = SigmaHeading,
                SigmaPitch = SigmaPitch,
                SigmaRoll = SigmaRoll,
                SigmaHeave = SigmaHeave
            };

            NotifyNewDataSentence(dataSentence);
            return true;
        }
    }
}
