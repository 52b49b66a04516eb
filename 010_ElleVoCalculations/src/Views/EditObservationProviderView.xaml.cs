/*
 * Code-behind for the observation-provider editing control. It copies the control's DataContext
 * onto every column of the observation source grid, both at construction and whenever the
 * DataContext changes, because grid columns sit outside the visual tree and do not inherit it.
 * Picking an entry in the add tree closes the add popup and runs that entry's command when the
 * entry is selectable and the command can execute.
 */
using ElleVo.NavViewCore.Observations;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    /// <summary>
    /// Interaction logic for EditObservationProviderView.xaml
    /// </summary>
    public partial class EditObservationProviderView : UserControl
    {
        public EditObservationProviderView()
        {
            InitializeComponent();

            this.SetColumnDataContext();

            this.DataContextChanged += (o, e) =>
            {
                this.SetColumnDataContext();
            };
        }

        private void SetColumnDataContext()
        {
            foreach (DataGridColumn column in this.observationSourceDataGrid.Columns)
            {
                column.SetValue(FrameworkElement.DataContextProperty, this.DataContext);
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            //https://stackoverflow.com/questions/3070820/delegatecommand-closes-context-menu-even-if-i-set-handled-true
            this.addButton.IsOpen = false;
        }

        private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            //https://stackoverflow.com/questions/3070820/delegatecommand-closes-context-menu-even-if-i-set-handled-true
            this.addButton.IsOpen = false;

            if (e.NewValue is ObservationSource selectedItem)
            {
                // The selection is cleared straight away, so the tree behaves like a menu and the
                // same entry can be picked again later.
                selectedItem.IsSelected = false;

                if (selectedItem.IsSelectable && selectedItem.Command != null)
                {
                    if (selectedItem.Command.CanExecute(selectedItem.CommandParameter))
                    {
                        selectedItem.Command.Execute(selectedItem.CommandParameter);
                    }
                }
            }
        }

    }

}
