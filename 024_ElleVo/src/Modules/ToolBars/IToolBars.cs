using Caliburn.Micro;
using ElleVo.Modules.ToolBars.Views;

namespace ElleVo.Modules.ToolBars
{
  /// <summary>
  /// Defines the interface for the ToolBars module that manages
  /// the toolbars along the top of the application.
  /// </summary>
  public interface IToolBars
  {
    /// <summary>
    /// Gets the list of toolbar items visible in the toolbar.
    /// </summary>
    IObservableCollection<IToolBar> Items { get; }

    /// <summary>
    /// Gets or sets whether the ToolBarsTray is visible.  This is necessary
    /// because if there are no visible children, the tray still has some size
    /// to the control, which may not be desired on some applications.
    /// </summary>
    bool Visible { get; set; }
  }
}
