/*
 * The code-behind for a tree-based data source view applies a dark theme to the outer grid. It
 * also copies the tree's selected item into the view model when one is attached.
 */
using System.Windows;
using System.Windows.Controls;
using ElleVo.NavViewCore.Observations.ViewModels;
using Infragistics.Themes;

namespace ElleVo.NavViewCore.Observations.Views
{
    /// <summary>
    /// Interaction logic for DataSourceExView.xaml
    /// </summary>
    public partial class DataSourceExView : UserControl
    {
        public DataSourceExView()
        {
            InitializeComponent();
            // This must follow InitializeComponent, because OuterGrid exists only after the markup
            // has loaded.
            ThemeManager.SetTheme(OuterGrid, new RoyalDarkTheme());
        }

        /// <summary>
        /// Selection is forwarded only when the DataContext is a DataSourceExViewModel. The direct
        /// cast expects every tree item to be a DataSource, and a null selection passes through as
        /// null.
        /// </summary>
        private void TreeView_OnSelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (this.DataContext is DataSourceExViewModel vm)
            {
                vm.SelectedItem = (DataSource)e.NewValue;
            }
        }
    }
}
