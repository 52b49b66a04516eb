/*
 * Exposes a ConfigChanged event and a method that signals a configuration change.
 */
using System;

namespace ElleVo.Common.Interfaces
{
    public interface IConfigChanged
    {
        event EventHandler<EventArgs> ConfigChanged;
        void NotifyConfigChanged();
    }
}
