/*
 * WPF user control; the constructor loads its layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.SurveyLines.Views
{
    public partial class SurveyLineView : UserControl
    {
        public SurveyLineView()
        {
            InitializeComponent();
        }
    }
}
