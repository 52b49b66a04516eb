/*
 * Code-behind for the Paro sentence view; it only loads the layout defined in XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.Observations.DataSentences
{
    public partial class ParoDataSentenceView : UserControl
    {
        public ParoDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
