namespace ElleVo.NavViewCore.Observations
{
    /// <summary>
    /// The letters are the status codes that map onto each state.
    /// </summary>
    public enum InsStatusFlag
    {
        AllSpanPreAlignment = 0,  // ('b') 
        AllSpanPostAlignment = 1, // ('c', 'i', 'x', 'n')
    }
}
