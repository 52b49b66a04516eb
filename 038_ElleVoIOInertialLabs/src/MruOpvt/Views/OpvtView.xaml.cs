/*
 * Code-behind of a WPF user control; it only loads XAML.
 */
using System.Windows.Controls;

namespace ElleVo.IO.InertialLabs.MruOpvt.Views
{
    public partial class OpvtView : UserControl
    {
        public OpvtView()
        {
            InitializeComponent();
        }
    }
}
