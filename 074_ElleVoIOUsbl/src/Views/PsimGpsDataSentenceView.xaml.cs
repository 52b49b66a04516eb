/*
 * Code-behind for the PSIM GPS sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class PsimGpsDataSentenceView : UserControl
    {
        public PsimGpsDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
