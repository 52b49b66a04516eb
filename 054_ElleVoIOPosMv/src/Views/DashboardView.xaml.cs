using System.Windows.Controls;

namespace ElleVo.IO.PosMv.Views
{
    public partial class DashboardView : UserControl
    {
        /// <summary>
        /// Loads the paired XAML; this view holds no logic of its own.
        /// </summary>
        public DashboardView()
        {
            InitializeComponent();
        }
    }
}
