namespace ElleVo.Framework
{
    /// <summary>
    /// Decides which modules may put entries into the menu, the ribbon and the explorer (setup
    /// tree). Modules ask it during Initialize; where none is available, nothing is filtered.
    /// </summary>
    public interface IUiFilter
    {
        bool CanAddToMenu(IModule module);

        bool CanAddToRibbon(IModule module);

        bool CanAddToExplorer(IModule module);
    }
}
