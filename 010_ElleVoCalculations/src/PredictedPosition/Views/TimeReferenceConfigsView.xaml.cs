/*
 * WPF user control; its constructor only loads the matching XAML markup through
 * InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.PredictedPosition.Views
{
    public partial class TimeReferenceConfigsView : UserControl
    {
        public TimeReferenceConfigsView()
        {
            InitializeComponent();
        }
    }
}
