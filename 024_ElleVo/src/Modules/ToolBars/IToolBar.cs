using Caliburn.Micro;

namespace ElleVo.Modules.ToolBars
{
    /// <summary>
    /// A tool bar of the shell's tool bar tray: the items it shows.
    /// </summary>
    public interface IToolBar : IObservableCollection<object>
    {
    }
}
