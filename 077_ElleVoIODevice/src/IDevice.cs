/*
 * A contract for a loadable, uniquely named and disposable device that raises events when its I/O
 * connection state or its decode validity changes.
 */
using System;
using ElleVo.Common;
using ElleVo.Common.Events;
using ElleVo.Common.Interfaces;

namespace ElleVo.IODevice
{
    public interface IDevice : ILoadable, IUniqueName, IDisposable
    {
        event EventHandler<EventArgs> IOConnectedStateChanged;

        event EventHandler<Common.Events.EventArgs<ValidityStatus>> DecodeStatusChanged;
    }
}
