using System;
using ElleVo.Common.Events;

namespace ElleVo.Common
{
    /// <summary>
    /// A container that raises Removing before it removes one of its items; a handler that throws
    /// prevents the removal.
    /// </summary>
    public interface IGuardRemoval<T>
    {
        event EventHandler<EventArgs<T>> Removing;
    }
}
