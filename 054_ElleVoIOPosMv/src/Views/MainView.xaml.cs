using System.Windows.Controls;

namespace ElleVo.IO.PosMv.Views
{
    public partial class MainView : UserControl
    {
        /// <summary>
        /// InitializeComponent loads the markup; this view has no code of its own.
        /// </summary>
        public MainView()
        {
            InitializeComponent();
        }
    }
}
