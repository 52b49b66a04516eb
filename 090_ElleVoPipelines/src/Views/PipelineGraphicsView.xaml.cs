/*
 * User control whose constructor loads its XAML markup and nothing more.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineGraphicsView : UserControl
    {
        public PipelineGraphicsView()
        {
            InitializeComponent();
        }
    }
}
