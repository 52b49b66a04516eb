/*
 * Maps a single heading-mode letter to its HeadingMode value by exact, case-sensitive string
 * comparison, so "a", " A" or null match none of the cases.
 */
using System;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public static class HeadingModeHelper
    {
        public static HeadingMode ModeFromLetter(string letter)
        {
            if (letter == "A")
                return HeadingMode.Autonomous;

            if (letter == "E")
                return HeadingMode.Estimated;

            if (letter == "M")
                return HeadingMode.Manual;

            if (letter == "S")
                return HeadingMode.Simulator;

            if (letter == "V")
                return HeadingMode.NotValid;

            // Any text other than A, E, M, S or V is rejected here rather than given a default
            // mode.
            throw new ArgumentOutOfRangeException();
        }
    }
}
