/*
 * Code-behind for the MhiRov sentence view; the constructor only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class MhiRovDataSentenceView : UserControl
    {
        public MhiRovDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
