using System;
using System.Windows.Threading;

namespace ElleVo.Common.Extensions
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Runs the action on the dispatcher's thread: at once when called on that thread,
        /// otherwise through the dispatcher, waiting until it has run.
        /// </summary>
        public static void InvokeIfRequired(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }

        /// <summary>
        /// Queues the action on the dispatcher's thread and returns at once, without waiting for it
        /// to run.
        /// </summary>
        public static DispatcherOperation InvokeWithoutBlocking(this Dispatcher dispatcher, Action action)
        {
            return dispatcher.BeginInvoke(action);
        }

        /// <summary>
        /// As above, queued at the given priority.
        /// </summary>
        public static DispatcherOperation InvokeWithoutBlocking(this Dispatcher dispatcher, Action action, DispatcherPriority priority)
        {
            return dispatcher.BeginInvoke(action, priority);
        }
    }
}
