/*
 * Routes the custom remote motion line through the shared remote motion decode path, which stamps
 * latency and the raw bytes on the sentence and publishes it.
 */
using System;
using System.Text;
using ElleVo.Common.Interfaces;
using ElleVo.IO.Tss.DataSentences;

namespace ElleVo.IO.Tss.Models
{
    /// <summary>
    /// Decodes the colon-prefixed ASCII custom remote motion line.
    /// </summary>
    public class CustomRemoteMotionStrategy : RemoteMotionStrategy
    {
        public CustomRemoteMotionStrategy(IUniqueName parent) :
            base(parent, "TSSCustomRemoteMotion", typeof(TssCustomRemoteMotionDataSentence))
        {
        }

        public override TssMessageType MessageType => TssMessageType.CustomRemoteMotion;

        /// <summary>
        /// The whole record becomes ASCII text; any byte above 127 turns into '?' before parsing.
        /// </summary>
        protected override RemoteMotionDataSentence CreateDataSentence(TimeSpan systemTime, byte[] data) =>
            TssCustomRemoteMotionDataSentence.Create(systemTime, Encoding.ASCII.GetString(data, 0, data.Length), BodyCoordinateSystem, HeaveCoordinateSystem);
    }
}
