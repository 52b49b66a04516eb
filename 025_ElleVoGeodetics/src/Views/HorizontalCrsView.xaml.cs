/*
 * Code-behind for a WPF user control that only loads its XAML layout.
 */
using System.Windows.Controls;

namespace ElleVo.Geodetics.Views
{
    public partial class HorizontalCrsView : UserControl
    {
        public HorizontalCrsView()
        {
            InitializeComponent();
        }
    }
}
