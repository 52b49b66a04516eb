using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD0.Views
{
    public partial class BottomTrackDataSentenceView : UserControl
    {
        public BottomTrackDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
