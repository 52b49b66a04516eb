/*
 * WPF user control code-behind; construction loads the XAML via InitializeComponent only.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditHeadingSourceView : UserControl
    {
        public EditHeadingSourceView()
        {
            InitializeComponent();
        }
    }
}
