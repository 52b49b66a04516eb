/*
 * Code-behind of a WPF user control; it only loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.Forssea.Views
{
    public partial class VLocMessageView : UserControl
    {
        public VLocMessageView()
        {
            InitializeComponent();
        }
    }
}
