using System.Windows;
using System.Windows.Controls;

namespace ElleVo.Devices.Views
{
    /// <summary>
    /// Interaction logic for DevicesView.xaml
    /// </summary>
    public partial class DevicesView : UserControl
    {
        public DevicesView()
        {
            this.InitializeComponent();
            this.DataContextChanged += OnDataContextChanged;
            SetColumnDataContext();
        }
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            SetColumnDataContext();
        }
        private void SetColumnDataContext()
        {
            // The column's DataContext is not being inherited.  So implicitly set it here.
            foreach (var column in devicesDataGrid.Columns)
                column.SetValue(DataContextProperty, DataContext);
        }
    }
}
