/*
 * Code-behind for a WPF user control; the constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditHeadingProviderView : UserControl
    {
        public EditHeadingProviderView()
        {
            InitializeComponent();
        }
    }
}
