/*
 * WPF user control; its constructor loads the layout from the paired XAML.
 */
using System.Windows.Controls;

namespace ElleVo.SurveyLines.Views
{
    public partial class SurveyLineGraphicsView : UserControl
    {
        public SurveyLineGraphicsView()
        {
            InitializeComponent();
        }
    }
}
