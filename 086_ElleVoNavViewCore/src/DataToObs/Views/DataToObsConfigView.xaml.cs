/*
 * Code-behind for a WPF user control that only initializes its XAML content.
 */
using System.Windows.Controls;

namespace ElleVo.NavViewCore.DataToObs.Views
{
    public partial class DataToObsConfigView : UserControl
    {
        public DataToObsConfigView()
        {
            InitializeComponent();
        }
    }
}
