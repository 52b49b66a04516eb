using System;
using System.Threading.Tasks;

namespace ElleVo.Framework
{
    /// <summary>
    /// Runs an async method to its end from synchronous code.
    /// </summary>
    public static class AsyncHelper
    {
        /// <summary>
        /// The task runs on the thread pool, so awaits inside it never need the caller's (UI)
        /// context, and the caller blocks until it ends; its exception is thrown as it stands.
        /// </summary>
        public static void RunSync(Func<Task> func)
        {
            Task.Run(func).GetAwaiter().GetResult();
        }
    }
}
