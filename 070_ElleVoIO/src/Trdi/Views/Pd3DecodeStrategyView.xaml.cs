using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class Pd3DecodeStrategyView : UserControl
    {
        public Pd3DecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
