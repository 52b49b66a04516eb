/*
 * WPF user control whose content is declared in XAML and loaded on construction.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class ConfigureLocalLaybackView : UserControl
    {
        public ConfigureLocalLaybackView()
        {
            InitializeComponent();
        }
    }
}
