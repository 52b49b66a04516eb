/*
 * WPF user control; all of its content comes from the XAML loaded by InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.Geoid.Views
{
    public partial class GeoidTransformationStatusView : UserControl
    {
        public GeoidTransformationStatusView()
        {
            InitializeComponent();
        }
    }
}
