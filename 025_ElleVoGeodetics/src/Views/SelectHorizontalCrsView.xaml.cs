/*
 * Code-behind for a WPF user control whose constructor just runs the XAML initialization.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class SelectHorizontalCrsView : UserControl
    {
        public SelectHorizontalCrsView()
        {
            InitializeComponent();
        }
    }
}
