/*
 * WPF user control code-behind; its constructor only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditVelocityHorizontalSourceView : UserControl
    {
        public EditVelocityHorizontalSourceView()
        {
            InitializeComponent();
        }
    }
}
