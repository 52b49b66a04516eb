/*
 * WPF user control code-behind whose only work is calling InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class ConfigThresholdCalcView : UserControl
    {
        public ConfigThresholdCalcView()
        {
            InitializeComponent();
        }
    }
}
