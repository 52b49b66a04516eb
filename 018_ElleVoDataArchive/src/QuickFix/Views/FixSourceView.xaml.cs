/*
 * Code-behind that passes the DataGrid's row selection to FixSourceViewModel and gives the grid's
 * columns the view's DataContext. DataGrid columns are not in the visual tree and do not inherit
 * it, so the constructor copies it and OnDataContextChanged copies it again whenever it changes.
 */
using ElleVo.DataArchive.QuickFix.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    /// <summary>
    /// Interaction logic for FixSourceView.xaml
    /// </summary>
    public partial class FixSourceView : UserControl
    {
        public FixSourceView()
        {
            InitializeComponent();
            SetColumnDataContext();
        }

        private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if(DataContext is FixSourceViewModel viewModel)
            {
                // With two or more rows selected, SelectedFixes is set; otherwise SelectedFix gets
                // the single row, or null when nothing is selected.
                if (QuickFixDataGrid.SelectedItems != null && QuickFixDataGrid.SelectedItems.Count > 1)
                {

                    // Cast is deferred, so the view model receives a live view of SelectedItems
                    // that shows the selection at the time it is enumerated.
                    viewModel.SelectedFixes = QuickFixDataGrid.SelectedItems.Cast<FixViewModel>();
                }
                else
                {
                    viewModel.SelectedFix = QuickFixDataGrid.SelectedItems.Cast<FixViewModel>().FirstOrDefault();
                }
            }
        }

        private void SetColumnDataContext()
        {
            foreach (var column in QuickFixDataGrid.Columns)
            {
                column.SetValue(DataContextProperty, DataContext);
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetColumnDataContext();
        }

        private void OnMenuItemClick(object sender, RoutedEventArgs e)
        {
            // Closes the report popup once one of its menu items has been chosen.
            ReportButton.IsOpen = false;
        }
    }
}
