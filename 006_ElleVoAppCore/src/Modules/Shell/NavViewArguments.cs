/*
 * Holds command-line options filled in by the attribute-driven parser: the project may be given as
 * the default argument, and each option may appear at most once.
 */
using ElleVo.Common.CommandLine;

namespace ElleVo.AppCore.Modules.Shell
{
    public class NavViewArguments
    {
        [DefaultArgument(ArgumentType.AtMostOnce, HelpText = "Project to load.")]
        public string project;

        [Argument(ArgumentType.AtMostOnce, HelpText = "Station to load.")]
        public string station;

        [Argument(ArgumentType.AtMostOnce, HelpText = "Launch in data playback mode.")]
        public bool replay;

        [Argument(ArgumentType.AtMostOnce, HelpText = "Launch as remote monitor.")]
        public bool remoteMonitor;

        [Argument(ArgumentType.AtMostOnce, HelpText = "Launch using a hyperlink.")]
        public string hyperlink;

        [Argument(ArgumentType.AtMostOnce, HelpText = "Flag indicating restart.")]
        public bool isRestarting;

        public override string ToString()
        {
            // Hyperlink and the restart flag are left out, and false flags leave blank gaps:
            // project A with replay only gives "Project: A Station:  Replay ".
            return $"Project: {project} Station: {station} {(replay ? "Replay" : string.Empty)} {(remoteMonitor ? "remoteMonitor" : string.Empty)}";
        }
    }
}
