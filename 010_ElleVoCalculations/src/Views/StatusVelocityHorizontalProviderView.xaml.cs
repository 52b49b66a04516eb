/*
 * WPF user control code-behind; its constructor does nothing but load the XAML through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusVelocityHorizontalProviderView : UserControl
    {
        public StatusVelocityHorizontalProviderView()
        {
            InitializeComponent();
        }
    }
}
