/*
 * Alarm variant that also exposes a default AlarmResults value.
 */
using ElleVo.Common.Interfaces;
namespace ElleVo.Alarm.Models
{
    internal interface IResultingAlarm : IAlarm
    {
        AlarmResults DefaultResult { get; }
    }
}
