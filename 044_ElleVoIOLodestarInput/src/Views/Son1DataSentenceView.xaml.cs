/*
 * Loads the markup of the Son1 data sentence view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.LodestarInput.Views
{
    public partial class Son1DataSentenceView : UserControl
    {
        public Son1DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
