// Stand-in for Caliburn.Micro 3.x: ActivationProcessedEventArgs, the outcome of a conductor's activation request.
using System;

namespace Caliburn.Micro
{
    /// <summary>Contains details about the success or failure of an item's activation through an <see cref="IConductor"/>.</summary>
    public class ActivationProcessedEventArgs : EventArgs
    {
        /// <summary>The item whose activation was processed.</summary>
        public object Item { get; set; }

        /// <summary>Gets or sets a value indicating whether the activation was a success.</summary>
        public bool Success { get; set; }
    }
}
