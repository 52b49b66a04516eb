using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class Pd4DecodeStrategyView : UserControl
    {
        public Pd4DecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
