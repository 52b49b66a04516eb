namespace ElleVo.Framework.Services
{
    /// <summary>
    /// Where the docking layout places a tool when it is first shown.
    /// </summary>
    public enum PaneLocation
    {
        Center,
        Left,
        Right,
        Top,
        Bottom,
        Floating,
    }
}
