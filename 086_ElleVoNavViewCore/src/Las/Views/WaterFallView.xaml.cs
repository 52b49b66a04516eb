/*
 * Code-behind for a WPF user control that only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Las.Views
{
    public partial class WaterFallView : UserControl
    {
        public WaterFallView()
        {
            InitializeComponent();
        }
    }
}
