namespace ElleVo.Common.Events
{
	/// <summary>
	/// Generic <see cref="System.EventArgs"/> implementation that takes generic
	/// parameters to implement the <see cref="IEventArgs{T}"/> interface to expose the value on the EventArgs.Value property.
	/// </summary>
	/// <typeparam name="T">Event Generic Parameter.</typeparam>
	public class EventArgs<T> :  System.EventArgs, IEventArgs<T>
    {
        /// <summary>
        /// Performs an implicit cast, allowing a single parameter event handler to be converted
        /// implicitly into a parameterless handler.
        /// </summary>
        /// <param name="value">Value of type T to use for our EventArgs class.</param>
        /// <returns></returns>
        public static implicit operator EventArgs<T>(T value)
        {
            // Lets a T be passed wherever an EventArgs<T> is expected. A new instance is created
            // on every conversion.
            return new EventArgs<T>(value);
        }

        /// <summary>
        /// Performs an implicit cast, allowing a single parameter event handler to be converted
        /// implicitly into a parameterless handler.
        /// </summary>
        /// <param name="e">EventArgs of type T</param>
        /// <returns></returns>
        public static implicit operator T(EventArgs<T> e)
        {
            // A null EventArgs<T> throws NullReferenceException here instead of converting to a
            // default T.
            return e.Value;
        }

		/// <summary>
		/// Constructor sets the event argument value in <see cref="Value"/>.
		/// </summary>
		/// <param name="value">The value of type T to assign.</param>
		public EventArgs(T value)
        {
            // Value has a protected setter, so derived classes may change it after construction;
            // other code can only read it.
            Value = value;
        }

        /// <summary>
        /// EventArgs value.
        /// </summary>
        public T Value { get; protected set; }
    }
}
