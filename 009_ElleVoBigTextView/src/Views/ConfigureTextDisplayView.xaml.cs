/*
 * Code-behind for a configuration view. Whenever its data context becomes a
 * ConfigureTextDisplayViewModel, it cancels any edit or add still pending on the default
 * collection view of Items and then refreshes that view. It also puts the data grid into edit mode
 * each time the current cell changes. A double-click on the tree toggles the item under the click,
 * and edits are cancelled when the grid unloads.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using ElleVo.BigTextView.ViewModels;

namespace ElleVo.BigTextView.Views
{
  public partial class ConfigureTextDisplayView : UserControl
  {
    public ConfigureTextDisplayView()
    {
      // The handler is attached before InitializeComponent, so context changes raised while the
      // XAML loads are also handled.
      DataContextChanged += OnDataContextChanged;
      InitializeComponent();
    }

    private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      ConfigureTextDisplayViewModel viewModel = DataContext as ConfigureTextDisplayViewModel;
      if (viewModel == null) return;
      ICollectionView view = CollectionViewSource.GetDefaultView(viewModel.Items);
      var editableView = (IEditableCollectionView) view;
      if (editableView != null)
      {
        // Pending transactions are cancelled first, because refreshing a collection view during an
        // edit or add throws InvalidOperationException.
        if (editableView.IsEditingItem)
        {
          Trace.WriteLine("ConfigureTextDisplayView: IsEditingItem is true");
          editableView.CancelEdit();
        }

        if (editableView.IsAddingNew)
        {
          Trace.WriteLine("ConfigureTextDisplayView: IsAddingNew is true");
          editableView.CancelNew();
        }
      }

      if (view == null) return;
      view.Refresh();
    }

    /// <summary>
    /// Starting an edit on every cell move keeps the newly current cell in edit mode.
    /// </summary>
    private void datagrid_CurrentCellChanged(object sender, EventArgs e)
    {
      ((DataGrid) sender).BeginEdit();
    }

    private void allItemsTree_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      var item = GetSelectedItem((FrameworkElement) e.OriginalSource, sender as TreeView);
      if (item == null) return;
      item.IsExpanded = !item.IsExpanded;
    }


    /// <summary>
    /// The clicked element's origin is translated into tree coordinates and hit-tested. The code
    /// then climbs the visual tree until it reaches a TreeViewItem, and returns null when none is
    /// found. For a click on a nested header's text, the climb stops at the innermost item.
    /// </summary>
    private TreeViewItem GetSelectedItem(UIElement sender, UIElement objTreeViewControl)
    {
      Point mousePosition = sender.TranslatePoint(new Point(), objTreeViewControl);
      var hitTestResults = objTreeViewControl.InputHitTest(mousePosition) as DependencyObject;

      while (hitTestResults != null && !(hitTestResults is TreeViewItem))
      {
        hitTestResults = VisualTreeHelper.GetParent(hitTestResults);
      }

      return hitTestResults as TreeViewItem;
    }

    private void DataGrid_Unloaded(object sender, RoutedEventArgs e)
    {
      var dataGrid = (DataGrid) sender;
      // The cancel is issued twice so that, when the first call ends only the cell edit, the
      // second also ends the row edit.
      dataGrid.CancelEdit();
      dataGrid.CancelEdit();
    }
  }
}
