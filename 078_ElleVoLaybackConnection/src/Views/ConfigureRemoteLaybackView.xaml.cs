/*
 * WPF code-behind that only loads the control's XAML-defined content when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.LaybackConnection.Views
{
    public partial class ConfigureRemoteLaybackView : UserControl
    {
        public ConfigureRemoteLaybackView()
        {
            InitializeComponent();
        }
    }
}
