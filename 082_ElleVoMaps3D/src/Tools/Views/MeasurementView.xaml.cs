/*
 * WPF user control that builds its XAML-defined layout on construction.
 */
using System.Windows.Controls;

namespace ElleVo.Maps3D.Tools.Views
{
    public partial class MeasurementView : UserControl
    {
        public MeasurementView()
        {
            InitializeComponent();
        }
    }
}
