/*
 * Decodes Navigation Quality sentences, notifies subscribers of each new record and keeps the
 * latest one in NavigationQuality.
 */
using System;

namespace ElleVo.IO.Lodestar.Models
{
    public class NavigationQualityStrategy : LodeStarSentenceStrategy
    {
        public NavigationQualityStrategy() : base("Navigation Quality", typeof(NavigationQuality))
        {
        }

        public NavigationQuality NavigationQuality
        {
            get;
            set;
        }

        public override bool Decode(TimeSpan systemTime, byte[] buffer, int offset, int count)
        {
            var navigationQuality = new NavigationQuality(systemTime, buffer, offset, count);
            // Notification comes before the property is set, so handlers that read
            // NavigationQuality during it see the previous record.
            NotifyNewDataSentence(navigationQuality);
            NavigationQuality = navigationQuality;
            return true;
        }
    }
}
