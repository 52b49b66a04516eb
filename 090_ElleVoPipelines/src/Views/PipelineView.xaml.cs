/*
 * WPF user control code-behind; the constructor just builds the XAML-declared element tree.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipelineView : UserControl
    {
        public PipelineView()
        {
            InitializeComponent();
        }
    }
}
