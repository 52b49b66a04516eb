using System;

namespace ElleVo.Common.Events
{
    /// <summary>
    /// EventArgs that support cancellation 
    /// and are aware of the nature of the event they accompany.
    /// </summary>
    /// <typeparam name="T">Event Generic Parameter of type T.</typeparam>
    public class CancelEventArgs<T> : System.ComponentModel.CancelEventArgs, IEventArgs<T>
    {
        /// <summary>
        /// Class constructor.
        /// </summary>
        /// /// <param name="value">Value for our event. CancelEventArgs.Value</param>
        public CancelEventArgs(T value) : this(value, false)
        {

        }

        /// <summary>
        ///  Initializes a new instance of the <see cref="CancelEventArgs{T}"/> class with the T value.
        /// </summary>
        /// <param name="value">The T value.</param>
        /// <param name="cancel">A value indicating whether the event should be canceled.</param>
        public CancelEventArgs(T value, bool cancel) : base(cancel)
        {
            // Cancel comes from the base class and stays writable, so handlers can set it, while
            // Value cannot change. The one-argument constructor starts with Cancel false.
            Value = value;
        }

        /// <summary>
        /// Event Argument value.
        /// </summary>
        public T Value { get; private set; }
    }
}
