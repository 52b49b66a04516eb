/*
 * Code-behind for a WPF user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class Geographic2DView : UserControl
    {
        public Geographic2DView()
        {
            InitializeComponent();
        }
    }
}
