/*
 * Code-behind for a WPF user control; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditPitchRollProviderView : UserControl
    {
        public EditPitchRollProviderView()
        {
            InitializeComponent();
        }
    }
}
