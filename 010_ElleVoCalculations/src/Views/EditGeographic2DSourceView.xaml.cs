/*
 * WPF user control code-behind that does nothing but load its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditGeographic2DSourceView : UserControl
    {
        public EditGeographic2DSourceView()
        {
            InitializeComponent();
        }
    }
}
