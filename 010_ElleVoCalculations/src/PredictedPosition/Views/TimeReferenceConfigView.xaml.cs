/*
 * WPF user control whose constructor loads the layout declared in its paired XAML file.
 */
using System.Windows.Controls;

namespace ElleVo.Calculations.PredictedPosition.Views
{
    public partial class TimeReferenceConfigView : UserControl
    {
        public TimeReferenceConfigView()
        {
            InitializeComponent();
        }
    }
}
