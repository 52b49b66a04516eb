using System.Windows.Controls;

namespace ElleVo.IO.Sick.LMS1xx.Views
{
    /// <summary>
    /// Plain view of ScanCaptureViewModel.
    /// </summary>
    public partial class ScanCaptureView : UserControl
    {
        public ScanCaptureView()
        {
            InitializeComponent();
        }
    }
}
