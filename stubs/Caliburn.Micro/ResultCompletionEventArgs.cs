// Stand-in for Caliburn.Micro 3.x: ResultCompletionEventArgs, how a coroutine step ended.
using System;

namespace Caliburn.Micro
{
    /// <summary>The event args for the Completed event of an <see cref="IResult"/>.</summary>
    public class ResultCompletionEventArgs : EventArgs
    {
        /// <summary>Gets or sets the error if one occurred.</summary>
        public Exception Error;

        /// <summary>Gets or sets a value indicating whether the result was cancelled.</summary>
        public bool WasCancelled;
    }
}
