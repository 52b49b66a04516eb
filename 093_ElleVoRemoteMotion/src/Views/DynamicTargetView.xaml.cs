/*
 * WPF user control code-behind; the constructor just builds the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class DynamicTargetView : UserControl
    {
        public DynamicTargetView()
        {
            InitializeComponent();
        }
    }
}
