/*
 * Contract for an alarm that can be executed on demand.
 */
namespace ElleVo.Alarm.Models
{
    internal interface IExecutableAlarm
    {
        void ExecuteAlarm();
    }
}
