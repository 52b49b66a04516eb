/*
 * WPF user control code-behind whose constructor does nothing but load the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class RelativeStaticTargetConfigManagerView : UserControl
    {
        public RelativeStaticTargetConfigManagerView()
        {
            InitializeComponent();
        }
    }
}
