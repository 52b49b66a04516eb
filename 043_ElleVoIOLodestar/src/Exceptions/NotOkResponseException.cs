/*
 * Concrete exception derived from the abstract base, so it can be thrown and caught as either
 * type.
 */
#region
using System;
#endregion

namespace ElleVo.IO.Lodestar.Exceptions {
    public class NotOkResponseException : LodestarException {
        public NotOkResponseException() { }

        public NotOkResponseException(string message) : base(message) { }

        /// <summary>
        /// Passes the cause upward so it stays on InnerException.
        /// </summary>
        public NotOkResponseException(string message, Exception inner) :
            base(message, inner) { }
    }
}
