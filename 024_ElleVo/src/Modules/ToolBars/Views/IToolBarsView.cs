using System.Windows.Controls;

namespace ElleVo.Modules.ToolBars.Views
{
  /// <summary>
  /// Describes the interface for the ToolBars view.  The view will render
  /// a ToolBarTray control containing a set of toolbars configuration as
  /// defined by the IToolBars module.
  /// </summary>
  public interface IToolBarsView
  {

    /// <summary>
    /// Gets the ToolBarTray control rendered by the view.
    /// </summary>
    ToolBarTray ToolBarTray { get; }
  }
}
