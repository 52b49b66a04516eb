/*
 * Contract for a node in the alarm tree. It covers naming, loading, config change, sequencing and
 * serialization, plus trigger and acknowledge state, results, per-level style, and the handling of
 * alarm events and clears passed along with the alarm that sent them.
 */
using System;
using ElleVo.Common.Interfaces;

namespace ElleVo.Alarm.Models
{
    internal interface IAlarm : IUniqueName, ILoadable, IConfigChanged, Common.ISequencedObject,
                                    IXSerializable, Framework.IHierarchical<IAlarm, IHiearchAlarm>
    {
        string FullName { get; }
        /// <summary>
        /// Depth in the alarm tree (the service is 0).
        /// </summary>
        int Level { get; }
        Guid ParentId { get; set; }

        bool Triggered { get; set; }
        /// <summary>
        /// Null is allowed, so a trigger time can be absent.
        /// </summary>
        TimeSpan? TimeTriggered { get; set; }

        bool Acknowledged { get; set; }

        AlarmResults Results { get; }

        string OwningStation { get; }

        void UpdateFrom(IAlarm other);

        bool IsUpdated { get; set; }

        event EventHandler<System.EventArgs> AlarmRemoved;
        void NotifyRemoved();

        event EventHandler<Common.Events.EventArgs<IAlarmResults>> AlarmUpdated;

        void SetName(string newName);

        IAlarmStyle GetStyle(AlarmLevel alarmLevel);

        /// <summary>
        /// Receives the sending alarm together with the event and returns an AlarmEvent.
        /// </summary>
        DataAbstractionLayer.AlarmEvent HandleAlarmEvent(IAlarm sender, DataAbstractionLayer.AlarmEvent alarmEvent);

        void HandleAlarmCleared(IAlarm sender, Guid alarmEventId);

        void AcknowledgeAlarm(Guid alarmId);

        int Version { get; set; }
    }
}
