/*
 * WPF user control code-behind whose constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class TargetConfigManagerView : UserControl
    {
        public TargetConfigManagerView()
        {
            InitializeComponent();
        }
    }
}
