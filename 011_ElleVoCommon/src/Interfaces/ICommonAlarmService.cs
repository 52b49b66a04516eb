/*
 * Registers embedded alarm configurations and removes them again by their Guid identifier.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface ICommonAlarmService
    {
        void AddEmbedded(EmbeddedAlarmConfig item);
        // ReSharper disable once UnusedMemberInSuper.Global
        void RemoveEmbedded(Guid id);
    }
}
