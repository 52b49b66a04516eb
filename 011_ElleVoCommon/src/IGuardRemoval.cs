using System;

namespace ElleVo.Common
{
    /// <summary>
    /// An item that removes itself: Remove raises Removing first, where a handler can still act
    /// (or throw to stop the removal), and then carries the removal out.
    /// </summary>
    public interface IGuardRemoval
    {
        event EventHandler<EventArgs> Removing;

        void Remove();
    }
}
