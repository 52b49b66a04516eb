/*
 * Contract for one data link: health flag, last message and update time, a configuration-change
 * event, and cleanup.
 */
using ElleVo.Common.Interfaces;
using System;

namespace ElleVo.NetworkService.DataLinks.Models
{
    public interface IDataLink : IUniqueName, IXSerializable
    {
        bool IsLinkOk { get; }

        string LastMessage { get; }

        TimeSpan? LastUpdateTime { get; }

        event EventHandler ConfigChanged;

        void Cleanup();
    }
}
