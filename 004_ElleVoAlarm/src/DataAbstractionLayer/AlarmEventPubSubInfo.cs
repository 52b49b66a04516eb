/*
 * Carries a sender id and an alarm event id as plain strings.
 */
namespace ElleVo.Alarm.DataAbstractionLayer
{
    public class AlarmEventPubSubInfo
    {
        public string SenderId { get; set; }

        public string AlarmEventId { get; set; }

        public AlarmEventPubSubInfo()
        {

        }
    }
}
