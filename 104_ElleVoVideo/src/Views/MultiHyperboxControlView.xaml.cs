/*
 * WPF user control; its constructor only builds the layout from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Video.Views
{
    public partial class MultiHyperboxControlView : UserControl
    {
        public MultiHyperboxControlView()
        {
            InitializeComponent();
        }
    }
}
