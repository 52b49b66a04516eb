/*
 * Code-behind for a WPF user control; construction only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class VerticalOffsetView : UserControl
    {
        public VerticalOffsetView()
        {
            InitializeComponent();
        }
    }
}
