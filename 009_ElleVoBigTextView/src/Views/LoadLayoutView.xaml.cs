/*
 * Code-behind that builds the load-layout view from its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.BigTextView.Views
{
    public partial class LoadLayoutView : UserControl
    {
        public LoadLayoutView()
        {
            InitializeComponent();
        }
    }
}
