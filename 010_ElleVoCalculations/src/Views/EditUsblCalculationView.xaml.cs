/*
 * Code-behind for a WPF user control; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditUsblCalculationView : UserControl
    {
        public EditUsblCalculationView()
        {
            InitializeComponent();
        }
    }
}
