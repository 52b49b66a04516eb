/*
 * User control code-behind that only loads its XAML on construction.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineMap3DView : UserControl
    {
        public PipelineMap3DView()
        {
            InitializeComponent();
        }
    }
}
