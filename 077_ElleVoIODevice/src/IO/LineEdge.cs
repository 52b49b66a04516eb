namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Signal line state.
    /// </summary>
    public enum LineEdge
    {
        Assert,
        Clear
    }
}
