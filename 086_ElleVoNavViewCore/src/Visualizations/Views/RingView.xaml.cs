/*
 * WPF user control whose constructor only loads its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Visualizations.Views
{
    public partial class RingView : UserControl
    {
        public RingView()
        {
            InitializeComponent();
        }
    }
}
