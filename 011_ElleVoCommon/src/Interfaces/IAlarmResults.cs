/*
 * The result of an alarm check: an AlarmLevel together with a message.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IAlarmResults
    {
        AlarmLevel AlarmLevel { get; }
        string Message { get; }
    }
}
