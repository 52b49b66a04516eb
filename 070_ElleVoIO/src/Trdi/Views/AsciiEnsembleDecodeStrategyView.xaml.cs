using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class AsciiEnsembleDecodeStrategyView : UserControl
    {
        public AsciiEnsembleDecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
