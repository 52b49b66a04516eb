/*
 * Code-behind that loads this view's XAML layout through InitializeComponent and adds no logic.
 */
using System.Windows.Controls;

namespace ElleVo.Acoustics.Utilities.Views
{
    public partial class MeanDensityOceanDepthView : UserControl
    {
        public MeanDensityOceanDepthView()
        {
            InitializeComponent();
        }
    }
}
