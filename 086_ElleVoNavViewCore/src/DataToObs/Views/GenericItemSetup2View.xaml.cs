/*
 * Code-behind for a WPF user control that loads its XAML layout and, whenever a data grid's
 * current cell changes, starts editing that cell straight away.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    /// <summary>
    /// Interaction logic for GenericItemSetup2View.xaml
    /// </summary>
    public partial class GenericItemSetup2View : UserControl
    {
        public GenericItemSetup2View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender must be a DataGrid, or the cast throws InvalidCastException.
        /// </summary>
        private void datagrid_CurrentCellChanged(object sender, EventArgs e)
        {
            DataGrid dg = (DataGrid)sender;
            // Puts the newly current cell into edit mode, so moving to a cell makes it editable
            // without a further click or key press.
            dg.BeginEdit();
        }
    }
}
