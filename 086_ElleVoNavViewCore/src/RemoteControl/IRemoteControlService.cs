/*
 * Registry of remote-controllable services: Add and Remove change it, and Services lists them
 * read-only.
 */
using System.Collections.Generic;

namespace ElleVo.NavViewCore.RemoteControl
{
    public interface IRemoteControlService
    {
        void Add(IRemoteControllable controllable);
        void Remove(IRemoteControllable controllable);
        IReadOnlyList<IRemoteControllable> Services { get; }
    }
}
