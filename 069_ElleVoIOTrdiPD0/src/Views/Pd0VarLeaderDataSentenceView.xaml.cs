using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD0.Views
{
    public partial class Pd0VarLeaderDataSentenceView : UserControl
    {
        public Pd0VarLeaderDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
