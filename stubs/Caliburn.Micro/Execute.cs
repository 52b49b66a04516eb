// Stand-in for Caliburn.Micro 3.x: Execute, runs work on the UI thread through the current platform provider.
using System;
using System.Threading.Tasks;

namespace Caliburn.Micro
{
    /// <summary>
    /// Enables easy marshalling of code to the UI thread. Without a UI platform installed
    /// (<see cref="PlatformProvider.Current"/> left at its default), the work runs on the calling thread.
    /// </summary>
    public static class Execute
    {
        /// <summary>Indicates whether or not the framework is in design-time mode.</summary>
        public static bool InDesignMode => PlatformProvider.Current.InDesignMode;

        /// <summary>Executes the action on the UI thread.</summary>
        public static void OnUIThread(this Action action)
        {
            PlatformProvider.Current.OnUIThread(action);
        }
    }
}
