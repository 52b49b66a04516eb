/*
 * Code-behind for a WPF user control that only loads its XAML when constructed.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class EditCalculationsView : UserControl
    {
        public EditCalculationsView()
        {
            InitializeComponent();
        }
    }
}
