/*
 * WPF user control code-behind; the constructor just calls InitializeComponent on the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditCurrentProfileLoggingCalcView : UserControl
    {
        public EditCurrentProfileLoggingCalcView()
        {
            InitializeComponent();
        }
    }
}
