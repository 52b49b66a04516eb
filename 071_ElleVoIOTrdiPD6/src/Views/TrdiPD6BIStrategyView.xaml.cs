using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD6.Views
{
    public partial class TrdiPD6BIStrategyView : UserControl
    {
        public TrdiPD6BIStrategyView()
        {
            InitializeComponent();
        }
    }
}
