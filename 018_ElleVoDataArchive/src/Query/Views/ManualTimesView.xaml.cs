/*
 * Code-behind of ManualTimesView; it only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class ManualTimesView : UserControl
    {
        public ManualTimesView()
        {
            InitializeComponent();
        }
    }
}
