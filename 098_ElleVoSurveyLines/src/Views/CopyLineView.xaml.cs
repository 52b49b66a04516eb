/*
 * WPF user control; its constructor builds the layout from XAML.
 */
using System.Windows.Controls;

namespace ElleVo.SurveyLines.Views
{
    public partial class CopyLineView : UserControl
    {
        public CopyLineView()
        {
            InitializeComponent();
        }
    }
}
