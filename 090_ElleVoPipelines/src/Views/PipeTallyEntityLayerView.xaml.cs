/*
 * WPF user control; the constructor's InitializeComponent call creates its markup-declared
 * elements.
 */
using System.Windows.Controls;

namespace ElleVo.Pipelines.Views
{
    public partial class PipeTallyEntityLayerView : UserControl
    {
        public PipeTallyEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
