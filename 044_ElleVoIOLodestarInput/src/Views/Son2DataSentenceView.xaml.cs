/*
 * Loads the markup of the Son2 data sentence view, nothing else.
 */
using System.Windows.Controls;

namespace ElleVo.IO.LodestarInput.Views
{
    public partial class Son2DataSentenceView : UserControl
    {
        public Son2DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
