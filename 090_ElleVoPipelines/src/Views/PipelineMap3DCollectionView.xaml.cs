/*
 * WPF user control code-behind; InitializeComponent builds the content declared in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineMap3DCollectionView : UserControl
    {
        public PipelineMap3DCollectionView()
        {
            InitializeComponent();
        }
    }
}
