using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class Pd5DecodeStrategyView : UserControl
    {
        public Pd5DecodeStrategyView()
        {
            InitializeComponent();
        }
    }
}
