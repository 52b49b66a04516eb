/*
 * Alarm node that also acts as a service, with silent add, removal by id and service add/remove.
 */
using ElleVo.Common.Interfaces;
using ElleVo.Framework;


namespace ElleVo.Alarm.Models
{
    internal interface IHiearchAlarm : IAlarm, IAlarmService, IHierarchical<IAlarm, IHiearchAlarm>
    {
        void AddSilent(IAlarm item);

        void Remove(System.Guid id);

        void AddToService(IAlarm item);

        void RemoveFromService(IAlarm item);
    }
}
