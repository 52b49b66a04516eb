using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of ControlViewModel.
    /// </summary>
    public partial class ControlView : UserControl
    {
        public ControlView()
        {
            InitializeComponent();
        }
    }
}
