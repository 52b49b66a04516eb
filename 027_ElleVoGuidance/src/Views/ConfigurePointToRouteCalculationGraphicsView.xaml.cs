/*
 * Code-behind for a WPF user control; its constructor only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Guidance.Views
{
    public partial class ConfigurePointToRouteCalculationGraphicsView : UserControl
    {
        public ConfigurePointToRouteCalculationGraphicsView()
        {
            InitializeComponent();
        }
    }
}
