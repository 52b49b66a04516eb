/*
 * Code-behind for a WPF user control; the constructor only loads the layout defined in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.QuavevikEvnevio.Views
{
    public partial class QuavevikEvnevioDataSentenceView : UserControl
    {
        public QuavevikEvnevioDataSentenceView()
        {
            InitializeComponent();
        }
    }
}
