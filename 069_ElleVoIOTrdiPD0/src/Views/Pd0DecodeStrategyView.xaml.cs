using System.Windows.Controls;

namespace ElleVo.IO.TrdiPd0.Views
{
    public partial class Pd0DecodeStrategyView : UserControl
    {
        public Pd0DecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
