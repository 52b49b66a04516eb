using System.Text.RegularExpressions;

namespace ElleVo.IO.PosMv.ViewModels
{
    /// <summary>
    /// Utility methods for POSMV view models
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Formats flag names with spaces between words
        /// </summary>
        public static string FormatFlagNames(string flags)
        {
            // Inserts a space before a capital that starts a word, before a capital that follows a
            // lowercase letter, and before a digit that follows a letter. A space is never added
            // at the start. For example "FullySynchronized" becomes "Fully Synchronized" and
            // "GPSLevel2" becomes "GPS Level 2". A null argument throws.
            return Regex.Replace(flags, @"(?<!^)([A-Z][a-z]|(?<=[a-z])[A-Z]|(?<=[A-Z])[0-9]|(?<=[a-z])[0-9])", " $1");
        }
    }
}
