using System.Windows.Controls;

namespace ElleVo.IO.TrdiPD4.Views
{
    public partial class InstrumentStateView : UserControl
    {
        public InstrumentStateView()
        {
            InitializeComponent();
        }
    }
}
