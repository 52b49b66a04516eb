/*
 * Code-behind for the PSIM HRT sentence view; the constructor only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class PsimHrtDataSentenceView : UserControl
    {
        public PsimHrtDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
