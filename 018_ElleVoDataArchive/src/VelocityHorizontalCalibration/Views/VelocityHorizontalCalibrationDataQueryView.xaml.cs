/*
 * Code-behind for a WPF user control whose constructor just loads the layout declared in its XAML.
 */
using System.Windows.Controls;

namespace ElleVo.DataArchive.VelocityHorizontalCalibration.Views
{
    public partial class VelocityHorizontalCalibrationDataQueryView : UserControl
    {
        public VelocityHorizontalCalibrationDataQueryView()
        {
            // Named elements from the XAML are null until this call runs.
            InitializeComponent();
        }
    }
}
