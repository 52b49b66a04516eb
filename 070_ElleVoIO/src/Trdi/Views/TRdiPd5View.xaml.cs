using System.Windows.Controls;

namespace ElleVo.IO.Trdi.Views
{
    public partial class TRdiPd5View : UserControl
    {
        public TRdiPd5View()
        {
            InitializeComponent();
        }
    }
}
