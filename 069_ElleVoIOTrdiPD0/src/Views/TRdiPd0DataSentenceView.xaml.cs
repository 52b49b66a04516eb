using System.Windows.Controls;

namespace ElleVo.IO.TrdiPd0.Views
{
    public partial class TRdiPd0DataSentenceView : UserControl
    {
        public TRdiPd0DataSentenceView()
        {
            InitializeComponent();
        }
    }
}
