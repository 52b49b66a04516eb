/*
 * Supplies the BMT2 decoding step to the shared remote motion path: the base Decode calls
 * CreateDataSentence with the raw record, then stamps latency and the raw bytes on the result and
 * publishes it.
 */
using System;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;

namespace ElleVo.IO.Tss.Models
{
    /// <summary>
    /// Decodes the binary BMT2 motion records framed by Bmt2BinaryTransport.
    /// </summary>
    public class Bmt2Strategy : RemoteMotionStrategy
    {
        public Bmt2Strategy(IUniqueName parent) :
            base(parent, "BMT2", typeof(Bmt2DataSentence))
        {
        }

        public override TssMessageType MessageType => TssMessageType.Bmt2;

        /// <summary>
        /// The current axis and heave settings are read on every call, so a change to them affects
        /// only records decoded afterwards.
        /// </summary>
        protected override RemoteMotionDataSentence CreateDataSentence(TimeSpan systemTime, byte[] data) =>
            Bmt2DataSentence.Create(systemTime, data, BodyCoordinateSystem, HeaveCoordinateSystem);
    }
}
