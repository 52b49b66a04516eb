/*
 * Code-behind for a WPF user control; construction does nothing but load the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditVelocityHorizontalProviderView : UserControl
    {
        public EditVelocityHorizontalProviderView()
        {
            InitializeComponent();
        }
    }
}
