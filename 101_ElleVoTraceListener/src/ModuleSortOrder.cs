namespace ElleVo.TraceListener
{
    /// <summary>
    /// Module levels of this part. The log module initialises after the shell module (level 1000),
    /// so its button follows the shell's entries in the View tab's Windows group.
    /// </summary>
    internal static class ModuleSortOrder
    {
        public const int TraceListner = 1100;
    }
}
