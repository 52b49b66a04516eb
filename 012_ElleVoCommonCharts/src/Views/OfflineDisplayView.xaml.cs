/*
 * Code-behind for OfflineDisplayView; its constructor just calls InitializeComponent to load the
 * markup.
 */
using System.Windows.Controls;

namespace ElleVo.Common.Charts.Views
{
    public partial class OfflineDisplayView : UserControl
    {
        public OfflineDisplayView()
        {
            InitializeComponent();
        }
    }
}
