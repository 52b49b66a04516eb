using System;

namespace ElleVo.Common
{
    /// <summary>
    /// An item that announces that it is about to be removed, so that whatever refers to it can
    /// let go of it first.
    /// </summary>
    public interface IRemovable
    {
        event EventHandler<EventArgs> Removing;
    }
}
