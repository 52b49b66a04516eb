using System;

namespace ElleVo.Common
{
    /// <summary>
    /// Tests a jumper has passed; several can be set at once.
    /// </summary>
    [Flags]
    public enum JumperTests
    {
        None = 0,
        Susas = 1,
        IsolationAcceptance = 2,
        ExternalComplete = 4,
        Complete = 8
    }
}
