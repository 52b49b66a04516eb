// Stand-in for Caliburn.Micro 3.x: IGuardClose, an instance that may prevent closing.
using System;

namespace Caliburn.Micro
{
    /// <summary>Denotes an instance which may prevent closing.</summary>
    public interface IGuardClose : IClose
    {
        /// <summary>Called to check whether or not this instance can close.</summary>
        /// <param name="callback">The implementor calls this action with the result of the close check.</param>
        void CanClose(Action<bool> callback);
    }
}
