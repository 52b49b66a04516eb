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
        /// <summary>
        /// A floating window of its own, as the 3D map opens.
        /// </summary>
        FloatingWindow,
        /// <summary>
        /// Floating, and not to be docked.
        /// </summary>
        FloatingOnly,
        /// <summary>
        /// Docked at the bottom, to the right.
        /// </summary>
        BottomRight,
        FloatingOrDockable = Floating,
        /// <summary>
        /// The name that the simulation uses for a pane that may float or dock, as FloatingOrDockable.
        /// </summary>
        Dockable = FloatingOrDockable,
    }
}
