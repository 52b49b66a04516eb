/*
 * Code-behind for a WPF user control that just loads its XAML through InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Views
{
    public partial class StatusElevationSourceView : UserControl
    {
        public StatusElevationSourceView()
        {
            InitializeComponent();
        }
    }
}
