/*
 * Abstract base exception that cannot be thrown directly, so catching it also catches every
 * exception derived from it.
 */
#region
using System;
#endregion

namespace ElleVo.IO.Lodestar.Exceptions {
    public abstract class LodestarException : Exception {
        protected LodestarException() { }

        protected LodestarException(string message) : base(message) { }

        /// <summary>
        /// Keeps the wrapped cause available through InnerException.
        /// </summary>
        protected LodestarException(string message, Exception inner) :
            base(message, inner) { }
    }
}
