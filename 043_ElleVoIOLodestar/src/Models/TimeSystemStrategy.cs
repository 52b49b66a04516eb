/*
 * Decodes TimeSystem sentences into TimeSystemData, notifies subscribers and stores the latest
 * record.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    public class TimeSystemStrategy : LodeStarSentenceStrategy
    {
        public TimeSystemStrategy() : base("TimeSystem", typeof(TimeSystemData))
        {
        }

        public TimeSystemData TimeSystemData
        {
            get;
            set;
        }

        public override bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            var timeSystemData = new TimeSystemData(systemTime, buffer, offset, count);
            // Handlers run before TimeSystemData is updated, so any handler that reads the
            // property sees the previous record.
            NotifyNewDataSentence(timeSystemData);
            TimeSystemData = timeSystemData;
            return true;
        }
    }
}
