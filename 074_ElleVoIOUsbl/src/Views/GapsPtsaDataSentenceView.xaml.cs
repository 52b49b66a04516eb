/*
 * Code-behind for the GAPS PTSA sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class GapsPtsaDataSentenceView : UserControl
    {
        public GapsPtsaDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
