/*
 * Contract for the alarm event store: add, acknowledge and clear events, paged reads by offset and
 * count in synchronous and asynchronous forms, total and not-acknowledged-or-cleared counts, and
 * an event raised when the stored events change.
 */
using System;
using System.Threading.Tasks;

using System.Collections.Generic;

namespace ElleVo.Alarm.DataAbstractionLayer
{
    internal interface IAlarmDatabaseOperator
    {
        AlarmEvent AddAlarmEvent(AlarmEvent alarmEvent);
 
        Guid AcknowledgeAlarmEvent(Guid alarmEventId, bool notifyService);

        void ClearAlarmEvent(Guid alarmEventId);

        void ClearAllAlarms();

        IEnumerable<AlarmEvent> GetAlarmEvents(int offset, int count);

        Task<IEnumerable<AlarmEvent>> GetAlarmEventsAsync(int offset, int count);

        IEnumerable<AlarmEvent> GetNotAcknowledgedOrClearedAlarmEvents(int offset, int count);

        int NumberOfAlarmEvents();

        int NumberOfNotAckOrClearedAlarmEvents();

        event EventHandler<System.EventArgs> AlarmEventsUpdated;
    }
}
