using System;

namespace ElleVo.IO.IxBlueIns.Models
{
    /// <summary>
    /// Reports a failed command sent to the inertial navigation unit. The format constructors build
    /// the message with string.Format before the base constructor runs. A null format then throws
    /// ArgumentNullException instead of this exception. A placeholder beyond the arguments throws
    /// FormatException, e.g. "{0} failed: {1}" with one argument.
    /// </summary>
    public class InsCommandFailedException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InsCommandFailedException"/> class.
        /// </summary>
        public InsCommandFailedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsCommandFailedException"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        public InsCommandFailedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsCommandFailedException"/> class.
        /// </summary>
        /// <param name="format">Exception message format string</param>
        /// <param name="args">Message format arguments</param>
        public InsCommandFailedException(string format, params object[] args)
            : base(string.Format(format, args))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsCommandFailedException"/> class.
        /// </summary>
        /// <param name="message">Exception message</param>
        /// <param name="innerException">Child exception</param>
        public InsCommandFailedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InsCommandFailedException"/> class.
        /// </summary>
        /// <param name="format">Exception message format string</param>
        /// <param name="innerException">Child exception</param>
        /// <param name="args">Message format arguments</param>
        public InsCommandFailedException(string format, Exception innerException, params object[] args)
            : base(string.Format(format, args), innerException)
        {
        }

        #endregion
    }
}
