/*
 * Code-behind for the PSS1 sentence view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public partial class PSS1DataSentenceView : UserControl
    {
        public PSS1DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
