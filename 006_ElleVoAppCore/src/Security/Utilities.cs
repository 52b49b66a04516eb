using System.Diagnostics;
using System.Reflection;

namespace ElleVo.AppCore
{
    public static class Utilities
    {
        /// <summary>
        /// The program's name: its entry assembly's name, or the process name where there is no
        /// entry assembly.
        /// </summary>
        public static string GetAppName()
        {
            var entry = Assembly.GetEntryAssembly();
            return entry != null ? entry.GetName().Name : Process.GetCurrentProcess().ProcessName;
        }
    }
}
