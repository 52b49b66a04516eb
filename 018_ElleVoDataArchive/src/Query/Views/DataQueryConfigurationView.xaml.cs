/*
 * Code-behind of DataQueryConfigurationView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class DataQueryConfigurationView : UserControl
    {
        public DataQueryConfigurationView()
        {
            InitializeComponent();
        }
    }
}
