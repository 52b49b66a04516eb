/*
 * Code-behind of ConfigurationHistoryView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class ConfigurationHistoryView : UserControl
    {
        public ConfigurationHistoryView()
        {
            InitializeComponent();
        }
    }
}
