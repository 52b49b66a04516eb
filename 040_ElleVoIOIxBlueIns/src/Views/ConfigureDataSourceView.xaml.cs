/*
 * Code-behind for the data source settings control, which only initialises its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.IxBlueIns.Views
{
    public partial class ConfigureDataSourceView : UserControl
    {
        public ConfigureDataSourceView()
        {
            InitializeComponent();
        }
    }
}
