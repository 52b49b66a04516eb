/*
 * Code-behind for a WPF user control; the constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusVelocityHorizontalSourceView : UserControl
    {
        public StatusVelocityHorizontalSourceView()
        {
            InitializeComponent();
        }
    }
}
