/*
 * Code-behind of ConfigureQueryScheduleView, which only loads the view's XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.Query.Views
{
    public partial class ConfigureQueryScheduleView : UserControl
    {
        public ConfigureQueryScheduleView()
        {
            InitializeComponent();
        }
    }
}
