/*
 * Adds and removes an item's alarms through an alarm service passed in by the caller.
 */
namespace ElleVo.Common.Interfaces
{
    public interface IHaveAlarms
    {
        void AddAlarms(ICommonAlarmService service);
        void RemoveAlarms(ICommonAlarmService service);
    }
}
