/*
 * Code-behind of a WPF user control whose constructor only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.InnovatorROV.Views
{
    public partial class InnovatorDataSentenceView : UserControl
    {
        public InnovatorDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
