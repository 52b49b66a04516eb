using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class TRdiPd3View : UserControl
    {
        public TRdiPd3View()
        {
            InitializeComponent();
        }
    }
}
