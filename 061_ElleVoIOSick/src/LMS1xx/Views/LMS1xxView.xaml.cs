using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of LMS1xxViewModel.
    /// </summary>
    public partial class LMS1xxView : UserControl
    {
        public LMS1xxView()
        {
            InitializeComponent();
        }
    }
}
