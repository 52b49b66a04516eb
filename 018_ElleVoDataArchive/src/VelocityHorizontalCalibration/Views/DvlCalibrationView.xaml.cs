using System.Linq;
using System.Windows.Controls;
using ElleVo.DataArchive.VelocityHorizontalCalibration.Models;
using ElleVo.DataArchive.VelocityHorizontalCalibration.ViewModels;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.Views
{
    public partial class DvlCalibrationView : UserControl
    {
        public DvlCalibrationView()
        {
            InitializeComponent();
        }

        private void Selector_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An empty selection is skipped, so the view model keeps the last non-empty selection
            // after the grid is cleared.
            if (DataContext is DvlCalibrationViewModel viewModel && grid.SelectedItems.Count > 0)
            {
                // The selection is copied now, so later changes to the grid do not affect it; the cast
                // throws on any non-DvlPositionObservation row.
                viewModel.SelectedObservations = grid.SelectedItems.Cast<DvlPositionObservation>().ToList();
            }
        }
    }
}
