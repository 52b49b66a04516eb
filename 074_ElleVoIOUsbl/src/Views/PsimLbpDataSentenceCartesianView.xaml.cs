/*
 * Code-behind of a WPF user control; the constructor only loads the control's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Usbl.Views
{
    public partial class PsimLbpDataSentenceCartesianView : UserControl
    {
        public PsimLbpDataSentenceCartesianView()
        {
            InitializeComponent();
        }
    }
}
