/*
 * Wraps one stored alarm event as a display row for the console. Each text is formatted from the
 * event on every read, and the alarm's name and style are resolved through the alarm service by
 * the event's alarm id and level.
 */
using Caliburn.Micro;
using ElleVo.Alarm.DataAbstractionLayer;
using ElleVo.Alarm.Models;
using ElleVo.Common.Interfaces;
using ElleVo.Common.Time;
using System;
using System.Linq;

namespace ElleVo.Alarm.ViewModels
{
    internal class AlarmEventViewModel : Screen
    {
       private readonly AlarmEvent alarmEvent;
       private readonly AlarmService alarmService;

        public AlarmEventViewModel(AlarmEvent alarmEvent, AlarmService alarmService)
        {    
            this.alarmService = alarmService;
            this.alarmEvent = alarmEvent;
            Station = alarmEvent.StationId;
        }

        public AlarmEvent AlarmEvent => alarmEvent;

        /// <summary>
        /// Searched on every access; null when no configured alarm has the event's id, which
        /// AlarmName shows as "--".
        /// </summary>
        private IAlarm Alarm => alarmService.All.FirstOrDefault(s => s.Id == alarmEvent.AlarmId);

        public IAlarmStyle AlarmStyle => alarmService.GetStyle(AlarmLevel);

        public string AlarmName => Alarm?.FullName ?? "--";

        public string Station { get; }

        /// <summary>
        /// The stored timestamp is marked as UTC before ToUserString formats it, so the kind read
        /// from storage is ignored.
        /// </summary>
        public string DateTimeString => DateTime.SpecifyKind(alarmEvent.TimeStampUtc, DateTimeKind.Utc).ToUserString();

        /// <summary>
        /// The stored level number is cast straight to the enum without a range check.
        /// </summary>
        public AlarmLevel AlarmLevel => (AlarmLevel) alarmEvent.AlarmLevel;

        public string Message => alarmEvent.Message;

        public string Condition => alarmEvent.Condition;

        /// <summary>
        /// Acknowledgement and clearing are recorded only as the presence of a time, so a missing
        /// time means not acknowledged or not cleared.
        /// </summary>
        public bool IsAcknowledged => alarmEvent.AcknowledgementTime.HasValue;

        public string AcknowledgedTime
        {
            get
            {
                if (!alarmEvent.AcknowledgementTime.HasValue)
                {
                    return "--";
                }
                return DateTime.SpecifyKind(alarmEvent.AcknowledgementTime.Value, DateTimeKind.Utc).ToUserString();
            }
        }

        public bool Cleared => alarmEvent.ClearedTime.HasValue;

        public string ClearedTime
        {
            get
            {
                if (!alarmEvent.ClearedTime.HasValue)
                {
                    return "--";
                }
                return DateTime.SpecifyKind(alarmEvent.ClearedTime.Value, DateTimeKind.Utc).ToUserString();
            }
        }

    }
}
