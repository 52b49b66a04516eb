namespace ElleVo.Modules.Explorer
{
    /// <summary>
    /// The shell's system explorer, the tree of the program's items.
    /// </summary>
    public interface ISystemExplorer : IExplorer
    {
    }
}
