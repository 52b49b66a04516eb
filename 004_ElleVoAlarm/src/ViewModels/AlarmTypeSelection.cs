/*
 * Alarm type choices; RealTime is the only member.
 */
using ElleVo.Alarm.Models;

namespace ElleVo.Alarm.ViewModels
{
    public enum AlarmTypeSelection
    {
        RealTime   
    }
}
