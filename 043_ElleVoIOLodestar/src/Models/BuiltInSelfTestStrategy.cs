/*
 * Decodes a BIST sentence into a BuiltInSelfTest object, notifies subscribers and keeps it as the
 * latest result.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    public class BuiltInSelfTestStrategy : LodeStarSentenceStrategy
    {
        public BuiltInSelfTestStrategy() : base("BIST", typeof(BuiltInSelfTest))
        {
        }

        public BuiltInSelfTest BuiltInSelfTest
        {
            get;
            set;
        }

        public override bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            var bist = new BuiltInSelfTest(systemTime, buffer, offset, count);
            // Subscribers are notified before the property is updated, so a handler that reads
            // BuiltInSelfTest during the call still sees the previous result.
            NotifyNewDataSentence(bist);
            BuiltInSelfTest = bist;
            return true;
        }
    }

}
