/*
 * Code-behind for a WPF user control whose constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.RemoteMotion.Views
{
    public partial class StaticTargetView : UserControl
    {
        public StaticTargetView()
        {
            InitializeComponent();
        }
    }
}
