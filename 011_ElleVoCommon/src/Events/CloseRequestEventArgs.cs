using System;
 
namespace ElleVo.Common.Events
{
    /// <summary>
    /// Used with RequestClose method to provide result data to subscribing event handlers 
    /// for a RequestClose event.
    /// </summary>
    public class CloseRequestEventArgs : EventArgs
    {
        /// <summary>
        /// Instantiates a new instance of this class.
        /// </summary>
        internal CloseRequestEventArgs(bool? result)
        {
            // The constructor is internal, so only this assembly creates these. Result cannot be
            // changed after construction.
            Result = result;
        }

        /// <summary>
        /// Gets the result of a query that has been passed to the RequestClose method
        /// and then passed along to a subscribing event handler of a RequestClose event.
        /// </summary>
        public bool? Result
        {
            get;
            private set;
        }
    }
}
