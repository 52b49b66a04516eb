using System.Windows;
using Caliburn.Micro;
using ElleVo.Modules.StatusBar.ViewModels;

namespace ElleVo.Modules.StatusBar
{
  /// <summary>
  /// Defines the requirements for modules that want to draw in the status bar.
  /// </summary>
  public interface IStatusBar
  {
    /// <summary>
    /// Gets the collection of items displayed within the status bar.
    /// </summary>
    IObservableCollection<StatusBarItemViewModel> Items { get; }

    /// <summary>
    /// Adds or updates a new string to the status bar, with an optional width.  Width is optional
    /// and will default to Auto.
    /// 
    /// If an item with the same text currently exists in the status bar, the item will be updated
    /// with the new width.
    /// </summary>
    void AddItem(string message, GridLength width);
  }
}
