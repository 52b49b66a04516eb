/*
 * Code-behind for a WPF user control; the constructor just loads its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    public partial class GenericItemSetupView : UserControl
    {
        public GenericItemSetupView()
        {
            InitializeComponent();
        }
    }
}
