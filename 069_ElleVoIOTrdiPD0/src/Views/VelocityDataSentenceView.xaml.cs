using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD0.Views
{
    public partial class VelocityDataSentenceView : UserControl
    {
        public VelocityDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
