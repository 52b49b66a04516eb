/*
 * WPF code-behind: the constructor loads the XAML, and a selection handler puts the DataGrid
 * straight into edit mode.
 */
#region using

using System.Windows.Controls;

#endregion using

namespace ElleVo.NavViewCore.Attributes.Views
{
    public partial class FixAttributesConfigView
    {
        #region Constructors and Destructors

        public FixAttributesConfigView()
        {
            InitializeComponent();
        }

        #endregion Constructors and Destructors

        private void DataGrid_OnSelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            var dataGrid = (DataGrid)sender;
            // Editing starts on selection, so no second click or F2 is needed.
            dataGrid.BeginEdit();
        }
    }
}
