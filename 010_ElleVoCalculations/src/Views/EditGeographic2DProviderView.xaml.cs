/*
 * Code-behind for a WPF user control; its constructor only calls InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditGeographic2DProviderView : UserControl
    {
        public EditGeographic2DProviderView()
        {
            InitializeComponent();
        }
    }
}
