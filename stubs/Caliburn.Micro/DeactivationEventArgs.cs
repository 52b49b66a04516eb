// Stand-in for Caliburn.Micro 3.x: DeactivationEventArgs, the event arguments of deactivation.
using System;

namespace Caliburn.Micro
{
    /// <summary>EventArgs sent during deactivation.</summary>
    public class DeactivationEventArgs : EventArgs
    {
        /// <summary>Indicates whether the sender was closed in addition to being deactivated.</summary>
        public bool WasClosed { get; set; }
    }
}
