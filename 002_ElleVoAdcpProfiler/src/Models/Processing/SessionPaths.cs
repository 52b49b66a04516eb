/*
 * Builds the fixed file paths of a session folder: settings.xml, heading.dat, depth.dat and
 * adcp.dat, each joined to the folder with Path.Combine.
 */
using System.IO;

namespace ElleVo.AdcpProfiler.Models.Processing
{
    internal class SessionPaths
    {
        public SessionPaths(string sessionFolder)
        {
            SessionFolder = sessionFolder;
            SettingsFilePath = Path.Combine(SessionFolder, "settings.xml");
            RovHeadingFilePath = Path.Combine(SessionFolder, "heading.dat");
            RovDepthFilePath = Path.Combine(SessionFolder, "depth.dat");
            AdcpDataFilePath = Path.Combine(SessionFolder, "adcp.dat");
        }

        public string SessionFolder { get; }

        public string SettingsFilePath { get; private set; }

        public string RovHeadingFilePath { get; private set; }

        public string RovDepthFilePath { get; private set; }

        public string AdcpDataFilePath { get; private set; }

    }
}
