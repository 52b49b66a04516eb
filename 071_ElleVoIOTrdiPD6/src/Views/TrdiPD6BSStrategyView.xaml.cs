using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD6.Views
{
    public partial class TrdiPD6BSStrategyView : UserControl
    {
        public TrdiPD6BSStrategyView()
        {
            InitializeComponent();
        }
    }
}
