// Stand-in for Caliburn.Micro 3.x: ActivationEventArgs, the event arguments of activation.
using System;

namespace Caliburn.Micro
{
    /// <summary>EventArgs sent during activation.</summary>
    public class ActivationEventArgs : EventArgs
    {
        /// <summary>Indicates whether the sender was initialized in addition to being activated.</summary>
        public bool WasInitialized { get; set; }
    }
}
