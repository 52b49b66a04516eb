/*
 * Reads time-synchronisation settings from an XML element and requires all three attributes. The
 * non-nullable casts throw ArgumentNullException when an attribute is missing and FormatException
 * when its text does not parse.
 */
using System.Xml.Linq;

namespace ElleVo.Acoustics.IO.Ranger2
{
    public class TimeSync
    {
        public TimeSync(XElement element)
        {
            IsTimeSynchronized = (bool) element.Attribute("IsTimeSynchronized");
            TimeSyncWindowSeconds = (double) (double) element.Attribute("TimeSyncWindowSeconds");
            TimeSyncOffsetSeconds = (double) (double) element.Attribute("TimeSyncOffsetSeconds");
        }

        public bool IsTimeSynchronized { get; set; }

        public double TimeSyncWindowSeconds { get; set; }

        public double TimeSyncOffsetSeconds { get; set; }

        public static explicit operator TimeSync(XElement element)
        {
            return new TimeSync(element);
        }
    }
}
