/*
 * WPF user control code-behind whose constructor only calls InitializeComponent to load the layout
 * from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.QcWidgets.Views
{
    public partial class Geographic2DObservationSourceView : UserControl
    {
        public Geographic2DObservationSourceView()
        {
            InitializeComponent();
        }
    }
}
