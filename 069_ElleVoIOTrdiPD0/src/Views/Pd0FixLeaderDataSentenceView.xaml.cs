using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD0.Views
{
    public partial class Pd0FixLeaderDataSentenceView : UserControl
    {
        public Pd0FixLeaderDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
