/*
 * Root alarm service contract: lists alarms, adds and removes them, reorders alarms to match their
 * sequences, and acknowledges an event by id.
 */
using System;
using System.Collections.Generic;
using ElleVo.Common.Interfaces;
using ElleVo.Framework;


namespace ElleVo.Alarm.Models
{
    internal interface IAlarmService : IUniqueName, ILoadable, IConfigChanged, IXSerializable, IAddRemoveModel<IAlarm>
    {
        IEnumerable<IAlarm> Alarms { get; }

        void UpdateOrderToMatchSequences();

        void AcknowledgeAlarmEvent(Guid id);
    }
}   
