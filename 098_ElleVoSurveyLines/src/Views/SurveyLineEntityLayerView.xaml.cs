/*
 * WPF user control; the constructor builds its XAML-declared content via InitializeComponent.
 */
using System.Windows.Controls;

namespace ElleVo.SurveyLines.Views
{
    public partial class SurveyLineEntityLayerView : UserControl
    {
        public SurveyLineEntityLayerView()
        {
            InitializeComponent();
        }
    }
}
