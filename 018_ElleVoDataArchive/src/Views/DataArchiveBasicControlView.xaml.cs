/*
 * Code-behind of DataArchiveBasicControlView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DataArchiveBasicControlView : UserControl
    {
        public DataArchiveBasicControlView()
        {
            InitializeComponent();
        }
    }
}
