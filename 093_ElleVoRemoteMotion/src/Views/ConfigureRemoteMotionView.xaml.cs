/*
 * Code-behind of a WPF user control whose constructor only loads its XAML element tree.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class ConfigureRemoteMotionView : UserControl
    {
        public ConfigureRemoteMotionView()
        {
            InitializeComponent();
        }
    }
}
