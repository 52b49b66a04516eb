/*
 * Code-behind for the MhiRov sentence status view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class MhiRovSentenceStatusView : UserControl
    {
        public MhiRovSentenceStatusView()
        {
            InitializeComponent();
        }
    }
}
