/*
 * Immutable pair of alarm level and message, both fixed at construction, serving as an alarm
 * result.
 */
namespace ElleVo.Common.Interfaces
{
    public class EmbeddedAlarmResult : IAlarmResults
    {
        public EmbeddedAlarmResult(AlarmLevel level, string message)
        {
            AlarmLevel = level;
            Message = message;
        }

        public AlarmLevel AlarmLevel { get; }

        public string Message { get; }
    }
}
