/*
 * Code-behind for a WPF user control; the constructor only loads the XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusGeographic2DSourceView : UserControl
    {
        public StatusGeographic2DSourceView()
        {
            InitializeComponent();
        }
    }
}
