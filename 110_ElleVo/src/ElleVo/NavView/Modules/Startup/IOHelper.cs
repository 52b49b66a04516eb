/*
 * Returns the file version string stored in the file at the assembly's load location.
 */
namespace ElleVo.NavView.Modules.Startup
{
    using System.Diagnostics;
    using System.Reflection;

    internal static class IOHelper
    {
        public static string GetAssemblyFileVersion(Assembly assembly)
        {
            return FileVersionInfo.GetVersionInfo(assembly.Location).FileVersion;
        }
    }
}
