/*
 * Code-behind holding no logic: the constructor loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class MultiPipelineView : UserControl
    {
        public MultiPipelineView()
        {
            InitializeComponent();
        }
    }
}
