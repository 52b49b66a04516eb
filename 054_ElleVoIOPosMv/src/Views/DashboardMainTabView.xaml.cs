using System.Windows.Controls;

namespace ElleVo.IO.PosMv.Views
{
    public partial class DashboardMainTabView : UserControl
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the paired XAML.
        /// </summary>
        public DashboardMainTabView()
        {
            InitializeComponent();
        }
    }
}
