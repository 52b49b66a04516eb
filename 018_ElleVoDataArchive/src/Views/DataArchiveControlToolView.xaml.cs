/*
 * Code-behind of DataArchiveControlToolView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Views
{
    public partial class DataArchiveControlToolView : UserControl
    {
        public DataArchiveControlToolView()
        {
            InitializeComponent();
        }
    }
}
