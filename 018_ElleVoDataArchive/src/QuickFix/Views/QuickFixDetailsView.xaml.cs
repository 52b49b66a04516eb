using System;
using System.Windows;
using System.Windows.Controls;

namespace ElleVo.DataArchive.QuickFix.Views
{
    /// <summary>
    /// Interaction logic for QuickFixDetailsView.xaml
    /// </summary>
    public partial class QuickFixDetailsView : UserControl
    {
        public QuickFixDetailsView()
        {
            InitializeComponent();
            Loaded += OnWindowLoaded;
        }

        private void OnWindowLoaded(object sender, RoutedEventArgs e)
        {
            // Once the view is loaded set focus on the name text box
            NameTb.Focus();
        }

        /// <summary>
        /// Starts editing as soon as the selected cells change, so a single click enters edit mode.
        /// </summary>
        private void datagrid_CurrentCellChanged(object sender, EventArgs e)
        {
            (sender as DataGrid).BeginEdit();
        }
    }
}
