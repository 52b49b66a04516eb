/*
 * Code-behind for the configuration view. When a UserObservationSourceConfigViewModel becomes the
 * DataContext, it cancels any edit or add pending in the default collection view of Observations
 * and then refreshes that view. Whenever the grid's selected cells change, the handler puts the
 * grid straight into edit mode.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ElleVo.Common.Extensions;
using ElleVo.ConnectionService.UserObservationConnection.ViewModels;

namespace ElleVo.ConnectionService.UserObservationConnection.Views
{
    /// <summary>
    /// Interaction logic for UserObservationSourceConfigView.xaml
    /// </summary>
    public partial class UserObservationSourceConfigView : UserControl
    {
        public UserObservationSourceConfigView()
        {
            // Subscribing before InitializeComponent means a DataContext change raised during it
            // also reaches the handler.
            DataContextChanged += OnDataContextChanged;

            InitializeComponent();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is UserObservationSourceConfigViewModel viewModel))
                return;

            var view = CollectionViewSource.GetDefaultView(viewModel.Observations);
            if (view is IEditableCollectionView editableCollectionView)
            {
                if (editableCollectionView.IsEditingItem)
                    editableCollectionView.CancelEdit();

                if (editableCollectionView.IsAddingNew)
                    editableCollectionView.CancelNew();
            }
            view?.Refresh();
        }

        private void DataGridCurrentCellChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            ((DataGrid) sender).BeginEdit();
        }
    }
}
