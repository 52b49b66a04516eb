/*
 * Supplies the BMT1 decoding step to the shared remote motion path: the base Decode calls
 * CreateDataSentence with the raw record, then stamps latency and the raw bytes on the result and
 * publishes it.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;

namespace ElleVo.IO.Tss.Models
{
    /// <summary>
    /// Decodes the binary BMT1 motion records framed by Bmt1BinaryTransport.
    /// </summary>
    public class Bmt1Strategy : RemoteMotionStrategy
    {
        public Bmt1Strategy(IUniqueName parent) :
            base(parent, "BMT1", typeof(Bmt1DataSentence))
        {
        }

        public override TssMessageType MessageType => TssMessageType.Bmt1;

        /// <summary>
        /// The current axis and heave settings are read on every call, so a change to them affects
        /// only records decoded afterwards.
        /// </summary>
        protected override RemoteMotionDataSentence CreateDataSentence(TimeSpan systemTime, byte[] data) =>
            Bmt1DataSentence.Create(systemTime, data, BodyCoordinateSystem, HeaveCoordinateSystem);
    }
}
