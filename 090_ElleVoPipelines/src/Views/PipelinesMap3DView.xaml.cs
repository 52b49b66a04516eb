/*
 * Code-behind whose constructor only calls InitializeComponent to build the control's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelinesMap3DView : UserControl
    {
        public PipelinesMap3DView()
        {
            InitializeComponent();
        }
    }
}
