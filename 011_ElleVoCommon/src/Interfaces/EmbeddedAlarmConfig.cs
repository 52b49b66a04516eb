/*
 * Wraps an existing named item as an alarm configuration. Id and Name are copied from the source
 * once at construction, and the description is always empty. The alarm state is read by calling
 * the supplied delegate each time.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public class EmbeddedAlarmConfig : IUniqueName
    {
        public EmbeddedAlarmConfig(IUniqueName source, Func<bool> isAlarming, IAlarmResults alarmResults, Guid parentId)
        {
            Id = source.Id;
            ParentId = parentId;
            Name = source.Name;
            Description = string.Empty;
            IsAlarming = isAlarming;
            Result = alarmResults;
        }

        public Func<bool> IsAlarming { get; }

        public IAlarmResults Result { get; }

        public Guid Id { get; }

        public Guid ParentId { get; }

        public string Name { get; }

        public string Description { get; }

        public string Category { get; set; }
    }
}
