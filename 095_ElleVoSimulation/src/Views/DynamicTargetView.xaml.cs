/*
 * WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Simulation.Views
{
    public partial class DynamicTargetView : UserControl
    {
        public DynamicTargetView()
        {
            InitializeComponent();
        }
    }
}
