/*
 * Code-behind for this control; its constructor just loads the XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Routes.Views
{
    public partial class NodeView : UserControl
    {
        public NodeView()
        {
            InitializeComponent();
        }
    }
}
