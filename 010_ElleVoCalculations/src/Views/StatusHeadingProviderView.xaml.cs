/*
 * WPF user control code-behind whose only work at construction is InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusHeadingProviderView : UserControl
    {
        public StatusHeadingProviderView()
        {
            InitializeComponent();
        }
    }
}
