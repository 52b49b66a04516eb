namespace ElleVo.IODevice.IO
{
    /// <summary>
    /// Signal line state.
    /// </summary>
    public enum LineEdge
    {
        Assert,
        Clear,

        // The serial adapter's names: a held (asserted) line reads Low and a released (clear)
        // one High, so a change to Low is a falling edge and a change to High a rising one.
        Low = Assert,
        High = Clear,
        Falling = Low,
        Rising = High
    }
}
