/*
 * Code-behind for a user control, adding nothing past loading its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTallyGraphicsView : UserControl
    {
        public PipeTallyGraphicsView()
        {
            InitializeComponent();
        }
    }
}
