/*
 * Code-behind of a WPF user control; the constructor only calls InitializeComponent to load the
 * XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.ConfigurableInput.Views
{
    public partial class ObservableDataSourceView : UserControl
    {
        public ObservableDataSourceView()
        {
            InitializeComponent();
        }
    }
}
