/*
 * WPF user control code-behind whose constructor only calls InitializeComponent on its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditUsblCalculationsView : UserControl
    {
        public EditUsblCalculationsView()
        {
            InitializeComponent();
        }
    }
}
