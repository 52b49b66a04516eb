using System;
using System.Windows.Threading;

namespace ElleVo.Common.Extensions
{
    public static class InvokeIfRequiredExtensions
    {
        /// <summary>
        /// Runs the action on the dispatcher's thread: at once when called on that thread,
        /// otherwise through the dispatcher at the given priority, waiting until it has run.
        /// </summary>
        public static void InvokeIfRequired(this Dispatcher dispatcher, Action action, DispatcherPriority priority)
        {
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action, priority);
            }
        }
    }
}
