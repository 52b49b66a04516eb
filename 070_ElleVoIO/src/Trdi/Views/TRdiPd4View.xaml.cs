using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class TRdiPd4View : UserControl
    {
        public TRdiPd4View()
        {
            InitializeComponent();
        }
    }
}
