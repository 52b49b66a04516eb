/*
 * Code-behind for the depth cell view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.Views
{
    public partial class DepthCellView : UserControl
    {
        public DepthCellView()
        {
            InitializeComponent();
        }
    }
}
